/*
 * Code-behind for a modal window that checks and downloads material models. Show builds the window
 * and hands it to the IShowModalBox service. The constructor passes the list to the view model and
 * gives it a close callback, and closing the window cancels the download. The window is also made
 * topmost once it has loaded.
 */
using WelteTra.ViewModels;
using MovieMaker.DependencyInjection;
using MovieMaker.Models;
using MovieMaker.MVVM;
using MovieMaker.UICommon;
using MovieMaker.UICommon.Infrastructure;
using MovieMaker.UICommon.ITF;
using System;
using System.Collections.Generic;
using System.Windows;

namespace WelteTra.Views
{
    /// <summary>
    /// ResourcesCheckWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResourcesCheckWindow :MetroView, IModalWindow
    {
        #region Property
        /// <summary>
        /// 获取视图模型类型
        /// </summary>
        protected override Type VMType => typeof(ResourcesCheckWindowVM);
        public Nullable<bool> Result { get; private set; }
        /// <summary>
        /// 视图模型
        /// </summary>
        private ResourcesCheckWindowVM _viewModel;
        #endregion

        #region Public
        /// <summary>
        /// 弹出下载素材窗口
        /// </summary>
        /// <param name="materialModels"></param>
        public static void Show(List<MaterialModel> materialModels)
        {
            // If no IShowModalBox service is registered, the window is still constructed and its
            // view model loaded, but it is never shown.
            ResourcesCheckWindow win = new ResourcesCheckWindow(materialModels);
            var windowService = Application.Current.GetService<IShowModalBox>();//获取窗口服务
            windowService?.ShowModalBoxAsync(win);//异步显示窗口服务
        }
        #endregion
        #region Init
        /// <summary>
        /// 构造窗口对象
        /// </summary>
        public ResourcesCheckWindow(List<MaterialModel> materialModels)
        {
            InitializeComponent();
            Loaded += ResourcesCheckWindow_Loaded;
            _viewModel = DataContext as ResourcesCheckWindowVM;
//设置关闭窗口Action
_viewModel.CloseWindow = () =>
{
    // Dispatcher.Invoke runs Close on the window's own thread, so the view model may call
    // CloseWindow from any thread.
    Dispatcher.Invoke(new Action(() =>
    {
        Close();
    }));
};
_viewModel.LoadData(materialModels);
// Because of this handler, closing the window for any reason, including through the view model's
// own CloseWindow, calls CancelDownload.
Closed += ResourcesCheckWindow_Closed;
        }

#endregion

#region Event Register

    private void ResourcesCheckWindow_Closed(object sender, EventArgs e)
    {
        _viewModel.CancelDownload();
    }

    private void ResourcesCheckWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        //设置窗口置顶
        this.Topmost = true;
    }
    #endregion
}
}
