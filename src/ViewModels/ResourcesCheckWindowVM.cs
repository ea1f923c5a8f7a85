/*
 * View model of the window that reports missing online materials and downloads them. LoadData
 * keeps the given models and builds one row per material, with a display type name and zero
 * progress. After an internet check, DoDownLoad hands those same models to
 * ApiClient.DownloadLostOnlineResources. Its callbacks update each row's progress, and the third
 * callback closes the window through CloseWindow. One cancellation source, created in the
 * constructor, covers every download of the instance and is disposed with it.
 */
using WelteTra.Properties;
using WelteTra.Themes.Converter;
using WelteTra.Utils;
using MovieMaker.Bridge;
using MovieMaker.Bridge.Models;
using MovieMaker.Common.Utls;
using MovieMaker.DependencyInjection;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models;
using MovieMaker.Models.Base;
using MovieMaker.Models.Model;
using MovieMaker.MVVM;
using MovieMaker.UICommon;
using MovieMaker.UICommon.Dialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
namespace WelteTra.ViewModels
{
   internal class ResourcesCheckWindowVM : ViewModelBase
    {
        private CancellationTokenSource _tokenSource;
        private bool _isDownloading;
        private bool _isDownloadVisibility;
        private IDialogService _DialogService;
        public ICommand CmdDownload { get; private set; }
        public ICommand CmdCancel { get; private set; }
        /// <summary>
        /// Set by the view to close its window; both the cancel command and the last download
        /// callback invoke it, but only when it is set.
        /// </summary>
        public Action CloseWindow { get; set; }
        public ResourcesCheckWindowVM()
        {
            DataSources = new ObservableCollection<DonwloadMaterialItemVM>();
            CmdDownload = new CommandBase(DoDownLoad);
            CmdCancel = new CommandBase(DoCancel);
            _tokenSource = new CancellationTokenSource();
            _DialogService = Application.Current.GetService<IDialogService>();
        }
        /// <summary>
        /// 数据集合
        /// </summary>
        public ObservableCollection<DonwloadMaterialItemVM> DataSources { get; private set; }
        /// <summary>
        /// 是否正在下载
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set { SetProperty(ref _isDownloading, value); }
        }
        /// <summary>
        /// 是否展示下载列表
        /// </summary>
        public bool IsDownloadVisibility
        {
            get { return _isDownloadVisibility; }
            set { SetProperty(ref _isDownloadVisibility, value); }
        }
        /// <summary>
        /// 丢失资源模型
        /// </summary>
        public List<MaterialModel> LostOnlineMaterials { get; private set; }
        /// <summary>
        /// Has to run before a download, since DoDownLoad passes LostOnlineMaterials on; a null
        /// list throws in the loop.
        /// </summary>
        public void LoadData(List<MaterialModel> materialModels)
        {
            LostOnlineMaterials = materialModels;
            DataSources.Clear();
            foreach (var item in materialModels)
            {
                string typeName = GetTypeName(item._Type);
                // Rows start at progress 0 and keep the material ID, so download callbacks can
                // find them.
                DataSources.Add(new DonwloadMaterialItemVM(item.ID, item.DisplayName, typeName,0));
            }
        }
        private string GetTypeName(MaterialType materialType)
        {
            string name = materialType.ToString();
            // Several types share a label: ThreeDTemplate shows as AnimatedText, and any type not
            // listed keeps its enum name.
            switch (materialType)
            {
                case MaterialType.ThreeDTemplate:
                case MaterialType.AnimatedText:
                    name = MaterialType.AnimatedText.ToString();
                    break;
                case MaterialType.TimelineEffect:
                    name = "Effects";
                    break;
                case MaterialType.FilterEffectShape:
                    name = "Filters";
                    break;
                case MaterialType.Shape_ShapetreeElement:
                    name = "Elements";
                    break;
                default:
                    break;
            }
            return name;
        }
        private void DoDownLoad(object obj)
        {
            // Without a connection only a message is shown; the download list stays hidden and
            // nothing starts.
            if (!InternetUtil.IsConnectInternet())
            {
                _DialogService?.ShowMessageDialog(new DialogOptions()
                {
                    Buttons = ButtonType.Ok,
                    DialogMessage = "Please check your internet connection and try again。"
                });
                return;
            }
            // The download list is shown before the download starts, so progress is visible from
            // the first callback.
            IsDownloadVisibility = true;
            ApiClient.DownloadLostOnlineResources(LostOnlineMaterials, () =>
                {
                    
                }, (ID, isDownload, totalSize, progress ) =>
                {
                    // Progress for an ID that has no row is ignored.
                    var itemVm = DataSources.FirstOrDefault(d => d.Id == ID);
                    if (itemVm == null)
                    {
                        return;
                    }
                    itemVm.ProgressValue = progress;
                    // F0 formats with no decimals, so the text is the progress rounded to a whole
                    // number followed by %.
                    itemVm.ProgressText = itemVm.ProgressValue.ToString("F0") + "%";
                },() =>
                {
                    CloseWindow?.Invoke();
                }, _tokenSource.Token);
        } 
        private void DoCancel(object obj)
        {
            CloseWindow?.Invoke();
        }
        public void CancelDownload()
        {
            // The source is never recreated: after the first cancel this returns early, and any
            // later download gets an already cancelled token.
            if (_tokenSource == null || _tokenSource.IsCancellationRequested)
            {
                return;
            }
            _tokenSource.Cancel();
        }
        public override void Dispose()
        {
            base.Dispose();
            _tokenSource.Dispose();
        }
    }
}
