/*
 * Handles files dropped onto the timeline and sorts them by extension. It then sends an import
 * request that carries a callback. When the importer invokes that callback with the resulting
 * material models, they are sent again with the drop point as a timeline-insert message. Placement
 * therefore takes two messages in order: ImportMaterial, then ImportMaterialToTimeLine.
 */
using System;
using System.Windows;
using WelteTra.Modules.MenuModule.Views;
using System.Collections.Generic;
using MovieMaker.Models;
using MovieMaker.Models.Model;
using MVVMLight.Messaging;
using System.Linq;
using System.Windows.Controls;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Utls;
using MovieMaker.DependencyInjection;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory.ITF;
using MovieMaker.StoryTimeline.TimeLine;
using MovieMaker.UICommon.Dialog;
using Application = System.Windows.Application;

namespace WelteTra.DropCenter
{
    internal class TimeLineDrop
    {
        #region 本地磁盘拖放到媒体库/时间线

        /// <summary>
        /// 拖放文件到媒体面板
        /// </summary>
        /// <param name="files">列表中文件的完整路径</param>
        /// <param name="mediaPanelPoint">鼠标当前坐标</param>
        internal static void HandleDropFile(FrameworkElement target, string[] files, Point mediaPanelPoint)
        {
            // 多种文件类型
            var fileOpService = Application.Current.GetService<IFileOpration>();
            HashSet<string> vedioTypeList = fileOpService.VideoTypeList;
            HashSet<string> imageTypeList = fileOpService.ImageTypeList;
            HashSet<string> audioTypeList = fileOpService.AudioTypeList;

            List<string> lstVideo = new List<string>();
            List<string> lstImage = new List<string>();
            List<string> lstAudio = new List<string>();

            // 增加文件
            foreach (var filename in files)
            {
                string ext = System.IO.Path.GetExtension(filename).ToLower();
                // Precedence is audio, then image, then video; files with an unlisted extension
                // are skipped.
                if (audioTypeList.Contains(ext))
                {
                    lstAudio.Add(filename);
                }
                else if (imageTypeList.Contains(ext))
                {
                    lstImage.Add(filename);
                }
                else if (vedioTypeList.Contains(ext))
                {
                    lstVideo.Add(filename);
                }
            }
            // No import request is sent when none of the dropped files is recognised.
            if (lstVideo.Any() || lstImage.Any() || lstAudio.Any())
            {
                AddMediaClip(fileOpService, lstVideo, lstImage, lstAudio, mediaPanelPoint);
            }
        }

        private static void AddMediaClip(IFileOpration fileOpration, List<string> lstVideo, List<string> lstImage,
            List<string> lstAudio, Point mediaPanelPoint)
        {
            ThumbManager thumbManager = new ThumbManager(Application.Current.GetService<ILog>(), PathUtils.ThumbCachePath);
            var dialogService = Application.Current.GetService<IDialogService>();
            List<string> lstFiles = new List<string>();
            // The request lists all videos first, then images, then audio, regardless of the order
            // the files were dropped.
            lstFiles.AddRange(lstVideo);
            lstFiles.AddRange(lstImage);
            lstFiles.AddRange(lstAudio);
            // The closure captures the drop point, so materials that arrive after the import are
            // placed where the mouse was released.
            Action<List<MaterialModel>> callback = materials =>
            {
                AddToTimeLine(materials, mediaPanelPoint);
            };
            var tuple = Tuple.Create<List<string>, Action<List<MaterialModel>>>(lstFiles, callback);
            Messenger.Default.Send(tuple, EnumType.MessageTokenType.ImportMaterial);
        }

        private static void AddToTimeLine(List<MaterialModel> materials, Point mediaPanelPoint)
        {
            // The point is in media-panel coordinates, as computed by the shell drop handler.
            Tuple<List<MaterialModel>, Point> tuple = Tuple.Create(materials, mediaPanelPoint);
            Messenger.Default.Send(tuple, EnumType.MessageTokenType.ImportMaterialToTimeLine);
        }
        #endregion    
    }
}
