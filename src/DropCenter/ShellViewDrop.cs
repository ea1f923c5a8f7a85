/*
 * Receives file drops on the shell and checks that the drag carries a file list. It dispatches on
 * the drop's source element, sending timeline drops and material-library drops to their handlers.
 * Any exception they raise is logged and not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WelteTra.Modules.MenuModule.Views;
using WelteTra.Modules.StoryModule;
using MovieMaker.DependencyInjection;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.StoryTimeline.TimeLine;
using MovieMaker.StoryTimeline.TimeLine.Media;


namespace WelteTra.DropCenter
{
    internal class ShellViewDrop
    {
        internal static void Drop(object sender, DragEventArgs e)
        {
            // Only file-list payloads are handled; any other kind of drag is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                HandleDropFile(e);
            }
        }

        #region 本地磁盘拖放到媒体库/时间线

        /// <summary>
        /// 拖放文件到媒体面板
        /// </summary>
        /// <param name="e">启动信号</param>
        private static void HandleDropFile(DragEventArgs e)
        {
            //栏中所有文件的完整路径
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            ILog logger = Application.Current.GetService<ILog>();
            // e.Source is the element that raised the routed drop event. When it is neither a
            // TimeLineView nor a MaterialMainView, nothing happens.
            var targetUI = e.Source as FrameworkElement;
            try
            {
                if (targetUI is TimeLineView)
                {
                    MediaPanel mediaPanel =
                        ((TimeLineView) targetUI).timeLineControl.MediaPanel;
                    // The position is taken relative to the media panel rather than the timeline
                    // view, so the timeline handler receives coordinates in the panel's space.
                    var mediaPanelPoint = e.GetPosition(mediaPanel);

                    TimeLineDrop.HandleDropFile(targetUI,files, mediaPanelPoint);
                }
                else if (targetUI is MovieMaker.MaterialModule.MaterialMainView )
                {
                    MaterialDrop.HandleDropFile(targetUI, files);
                }
            }
            catch (Exception ex)
            {
                // The logger is looked up as a service and may be missing, hence the
                // null-conditional call.
                logger?.Log(LogType.ERROR, "DropFile Fail.", ex);
            }
        }
        #endregion 
    }
}
