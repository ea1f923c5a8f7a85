/*
 * Sorts files dropped from disk onto the material library into video, image and audio lists by
 * extension. It then keeps only the kinds that fit the category selected in the Media tab and
 * broadcasts them as an import request through the messenger. HandleDropFile does the sorting and
 * ImportMaterial does the filtering and sending. The extension sets come from the file-operation
 * service.
 */
using System.Windows;
using WelteTra.Modules.MenuModule.Views;
using MovieMaker.DependencyInjection;
using MovieMaker.MaterialModule;
using MovieMaker.MaterialModule.ViewModels;
using System.Collections.Generic;
using MovieMaker.Models;
using MovieMaker.Models.Model;
using MVVMLight.Messaging;
using System;
using System.Linq;
using System.Windows.Controls;
using MovieMaker.Themes;
using System.IO;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.MaterialModule.Models;
using MovieMaker.StoryTimeline.TimeLine;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.CustomerListBoxModel;

namespace WelteTra.DropCenter
{
    internal class MaterialDrop
    {
        #region 本地磁盘拖放到素材库
        /// <summary>
        /// 导入卷中文件
        /// </summary>
        /// <param name="target">拖放目标</param>
        /// <param name="files">文件列表</param>
        internal static void HandleDropFile(FrameworkElement target, string[] files)
        {
            // 多种文件类型
            var fileOpService = Application.Current.GetService<IFileOpration>();
            HashSet<string> VedioTypeList = fileOpService.VideoTypeList;
            HashSet<string> ImageTypeList = fileOpService.ImageTypeList;
            HashSet<string> AudioTypeList = fileOpService.AudioTypeList;

            List<string> lstVideo = new List<string>();
            List<string> lstImage = new List<string>();
            List<string> lstAudio = new List<string>();
            // 增加文件
            foreach (var filename in files)
            {
                // Path.GetExtension returns the extension with its leading dot, and it is
                // lowercased here, so "clip.MP4" is looked up as ".mp4".
                string ext = System.IO.Path.GetExtension(filename).ToLower();
                // Audio is tested first, then image, then video, so an extension found in more
                // than one set lands only in the first matching list. A file whose extension is in
                // no set is skipped without notice.
                if (AudioTypeList.Contains(ext))
                {
                    lstAudio.Add(filename);
                }
                else if (ImageTypeList.Contains(ext))
                {
                    lstImage.Add(filename);
                }
                else if (VedioTypeList.Contains(ext))
                {
                    lstVideo.Add(filename);
                }
            }
            ImportMaterial(target, lstVideo, lstImage, lstAudio);
        }

        private static void ImportMaterial(FrameworkElement target, List<string> lstVideo, List<string> lstImage,
            List<string> lstAudio)
        {
            var viewModel = target.DataContext as MaterialVM;
            // The drop is ignored unless the target's DataContext is a MaterialVM whose current
            // tab header is exactly "Media".
            if (viewModel == null || viewModel.CurrentMaterialItem.MaterialHeader != "Media")
            {
                // 只允许将素材拖放进MediaView
                return;
            }

            ICategory currentSelect = (viewModel.CurrentMaterialItem.MaterialContent.DataContext as CustomerListBoxViewModelBase).CurrentSelected;
            List<string> lstImport = new List<string>();
            // The selected category decides which lists pass. My_Album takes all three; Videos
            // takes only video, Pictures only images and Music only audio. For example, dropping
            // a.mp4 and b.png on Pictures imports only b.png. Any other category leaves the list
            // empty, and the request is still sent.
            if (currentSelect.CategoryName == MediaType.My_Album || currentSelect.CategoryName == MediaType.Videos)
            {
                lstImport.AddRange(lstVideo);
            }
            if (currentSelect.CategoryName == MediaType.My_Album || currentSelect.CategoryName == MediaType.Pictures)
            {
                lstImport.AddRange(lstImage);
            }
            if (currentSelect.CategoryName == MediaType.My_Album || currentSelect.CategoryName == MediaType.Music)
            {
                lstImport.AddRange(lstAudio);
            }
            // The callback slot is null, so the receiver only imports. Unlike a timeline drop,
            // nothing is placed afterwards.
            var tuple = Tuple.Create<List<string>, Action<List<MaterialModel>>>(lstImport, null);
            Messenger.Default.Send(tuple, EnumType.MessageTokenType.ImportMaterial);
        }
        #endregion
    }
}
