/*
 * Keeps one shared DiagramCanvas, made on the first read of Get_Instance, and passes text-item
 * selections on it to a font edit manager. The constructor builds the canvas clipped to its bounds
 * and snapped to device pixels, then subscribes to its SelectionChanged event. Selections are
 * forwarded only after SetFontEditManagement has supplied a manager; until then they are ignored.
 * SetDefaultSelectionCanvasItem picks the first FontCanvasItem child and makes it the canvas's
 * selected item.
 */
using MVVMLight.Messaging;
using WelteTra.AppStart;
using WelteTra.Primitives.Controls;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.FullScreen;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using WelteTra.Components;
using MovieMaker.StoryTimeline;
using MovieMaker.Models.Interfaces;
using MovieMaker.Common.Utls;
using WelteTra.ViewModels;

namespace WelteTra.Modules.PlayerMainModel
{
    /// <summary>
    /// 在此管理画布，会自动使用防腐层
    /// </summary>
    class DiagramCanvasManagement : MovieMaker.PropertyEditModule.IPreviewEditOperate
    {
        /// <summary>
        /// Set by the first read of Get_Instance and returned by every later read; the null check
        /// takes no lock.
        /// </summary>
        private static DiagramCanvasManagement diagramCanvasManagement;
        /// <summary>
        /// Stays null until SetFontEditManagement is called, and while it is null no selection
        /// reaches a font editor.
        /// </summary>
        private Components.FontPropertyEdit.FontEditManagement fontEditManagement;
        private readonly DiagramCanvas diagramCanvas;
        public DiagramCanvas DiagramCanvas
        {
            get { return diagramCanvas; }
        }

        public static DiagramCanvasManagement Get_Instance
        {
            get
            {
                if (diagramCanvasManagement == null)
                {
                    diagramCanvasManagement = new DiagramCanvasManagement();
                }

                return diagramCanvasManagement;
            }
        }

        public void SetFontEditManagement(Components.FontPropertyEdit.FontEditManagement editManagement)
        {
            this.fontEditManagement = editManagement;
        }

        /// <summary>
        /// 画布选中改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DiagramCanvas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only FontCanvasItem selections are passed on; any other selected item is ignored.
            if (fontEditManagement != null && e.SelectItem is Components.FontPropertyEdit.FontCanvasItem)
            {
                fontEditManagement.SetSelectionItem((Components.FontPropertyEdit.FontCanvasItem)e.SelectItem);
            }
        }

        private DiagramCanvasManagement()
        {
            diagramCanvas = new DiagramCanvas()
            {
                ClipToBounds = true,
                SnapsToDevicePixels = true
            };
            // Subscribed once in the private constructor, so the single canvas keeps this handler
            // for as long as the instance exists.
            diagramCanvas.SelectionChanged += DiagramCanvas_SelectionChanged;
        }

        /// <summary>
        /// 设置默认选中的文本框项
        /// </summary>
        public void SetDefaultSelectionCanvasItem()
        {
            // FirstOrDefault gives null when the canvas has no FontCanvasItem child, and the
            // selection is then left as it is.
            var canvasItem = ((diagramCanvas.Children.OfType<Components.FontPropertyEdit.FontCanvasItem>())?.FirstOrDefault());

            // Skips items that cannot be selected or are already selected, so repeated calls do
            // not assign SelectedItem again.
            if (canvasItem != null && canvasItem.SelectEnable && !canvasItem.Selected)
            {
                diagramCanvas.SelectedItem = canvasItem;
            }
        }
    }
}
