/*
 * Code-behind for a modal project-management window that lists recent projects. Users can filter
 * them by name, sort them by clicking column headers, switch between thumbnail and detail layouts,
 * and show or hide an advertisement pane hosted by a browser plugin. The constructor resolves
 * services, fills the header-to-property map and subscribes to messenger tokens. The Loaded
 * handler installs the shared name filter and the sort header templates, and Unloaded disposes the
 * plugin controller and drops every messenger subscription. Searches from the search box and
 * RecentProjectChanged messages both go through DoSearch, and closing records Result and then
 * closes the view model's project.
 */
using MVVMLight.Messaging;
using WelteTra.ViewModels;
using MovieMaker.Bridge;
using MovieMaker.DependencyInjection;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models;
using MovieMaker.Models.Model;
using MovieMaker.MVVM;
using MovieMaker.Plugin;
using MovieMaker.UICommon;
using MovieMaker.UICommon.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MovieMaker.Models.Model.EnumType;

namespace WelteTra.Views
{
    /// <summary>
    /// ProjectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectWindow : MetroView, IModalWindow
    {
        /// <summary>
        /// Used only to record the hide and display actions of the promotion checkbox.
        /// </summary>
        private IUserOperateData _UserOperateData;
        /// <summary>
        /// 广告设置服务
        /// </summary>
        private IAdMessageService _AdvertMessageService;
        /// <summary>
        /// 插件控制器
        /// </summary>
        private IPluginController _PluginController;

        /// <summary>
        /// 项目管理ViewModel
        /// </summary>
        private ProjectWindowVM _ProjectViewModule;
        /// <summary>
        /// Together with _SortColumn this remembers the last sort, so that a second click on the
        /// same header reverses the direction instead of starting over.
        /// </summary>
        private ListSortDirection _SortDirection;
        private GridViewColumnHeader _SortColumn;
        /// <summary>
        /// Created in the Loaded handler; until then it is null and DoSearch does nothing.
        /// </summary>
        private ModelByNameFilter _NameFilter;
        /// <summary>
        /// 项目表头同模型属性映射关系表
        /// </summary>
        private static Dictionary<string, string> _HeaderDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps each sort direction to the header template that marks the sorted column; filled on
        /// Loaded from the resources AscSortHeaderTemplate and DescSortHeaderTemplate.
        /// </summary>
        private Dictionary<ListSortDirection, DataTemplate> _ListDataTemplateDictionary = new Dictionary<ListSortDirection, DataTemplate>();

        /// <summary>
        /// 广告地址
        /// </summary>
        private string _AdvertUrl = string.Empty;
        public Nullable<bool> Result { get; private set; }

        /// <summary>
        /// 获取视图模型类型
        /// </summary>
        protected override Type VMType => typeof(ProjectWindowVM);

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProjectWindow(IPluginController pluginController)
        {
            InitializeComponent();
            _PluginController = pluginController;
            InitService(Application.Current);
            InitTableHeaderMap();
            Loaded += ProjectWindow_Loaded;
            Unloaded += ProjectWindow_Unloaded;
            //接收项目管理查询消息
            Messenger.Default.Register<string>(this, MessageTokenType.RecentProjectChanged, DoSearch);
            Messenger.Default.Register<string>(this, MessageTokenType.CloseProjectWindow, s => Close());
            // DataContext is read after InitializeComponent; if it is not a ProjectWindowVM, the
            // next line throws a NullReferenceException.
            _ProjectViewModule = DataContext as ProjectWindowVM;
            _ProjectViewModule.CurrentWindow = this;
        }

        #region Service
        /// <summary>
        /// 初始化服务
        /// </summary>
        /// <param name="dispatcher"></param>
        private void InitService(System.Windows.Threading.DispatcherObject dispatcher)
        {
            m_logger = dispatcher.GetService<ILog>();
            _UserOperateData = Application.Current.GetService<IUserOperateData>();
            _AdvertMessageService = Application.Current.GetService<IAdMessageService>();
        }
        /// <summary>
        /// 建立项目表头同模型属性映射关系表
        /// </summary>
        private void InitTableHeaderMap()
        {
            // Keys must equal the header text of the GridView columns exactly, because Sort_Click
            // looks up Column.Header.ToString(); for example, a click on "Date Modified" sorts by
            // LastEditTime.
            _HeaderDictionary["Name"] = "Name";
            _HeaderDictionary["Date Modified"] = "LastEditTime";
            _HeaderDictionary["Size"] = "Size";
            _HeaderDictionary["Type"] = "Type";
        }

        /// <summary>
        /// 检查更新发送消息
        /// </summary>
        private void ShowCheckingOnline()
        {
            // A non-string or empty result sends nothing; any non-empty string is logged and
            // triggers a CheckOnlineResult message.
            string newerVersion = Entry.Instance.CallApi(new RequestEntity { Path = "AppStart.CheckOnlineResult" }).Data as string;
            if (!string.IsNullOrEmpty(newerVersion))
            {
                m_logger.Log(LogType.Info, $"checking online:{newerVersion}");
                Messenger.Default.Send<object>(this, MessageTokenType.CheckOnlineResult);
            }
        }
        /// <summary>
        /// 异步显示广告
        /// </summary>
        private void LoadADAsync()
        {
            // With no ad message loaded, the ad layout keeps whatever visibility the markup gives
            // it.
            if (_AdvertMessageService.AdMessage == null)
            {
                return;
            }
            if (_AdvertMessageService.AdMessage.IsThereAMessage)
            {
                adLayout.Visibility = System.Windows.Visibility.Visible;
                _AdvertUrl = _AdvertMessageService.GetAdMessage();
                // The browser view is created and navigated only once; if a view already exists,
                // it is reused without navigating to the newly read URL.
                if (_PluginController.BrowserPlugin.View == null)
                {
                    _PluginController.BrowserPlugin.CreateView();
                    _PluginController.BrowserPlugin.RefershView(_AdvertUrl);
                }

                m_logger.Log(
                    LogType.Info,
                    $"ad browser view create {(_PluginController?.BrowserPlugin?.View != null ? "success" : "fail")}.");

                // This check comes after view creation, so an empty URL still leaves a created
                // view but hides the pane and never places the view in webBrowser.
                if (string.IsNullOrEmpty(_AdvertUrl))
                {
                    //地址为空直接隐藏广告栏
                    adLayout.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }
                webBrowser.Content = _PluginController.BrowserPlugin.View;
            }
        }
        /// <summary>
        /// 进行查询
        /// </summary>
        /// <param name="keyWords"></param>
        private void DoSearch(string keyWords)
        {
            // This takes the same default view that the Loaded handler attached the filter to, so
            // changing NameTxt and refreshing re-runs FilterItem for every row.
            System.Windows.Data.ListCollectionView collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(lstProducts.ItemsSource) as System.Windows.Data.ListCollectionView;
            //2.2 缓存ListCollectionView
            if (collectionView != null)
            {
                // Searches made before Loaded, or when the items source has no ListCollectionView,
                // are dropped.
                if (_NameFilter == null)
                {
                    return;
                }
                //2.3 根据输入的内容更新NameFilter，代表Filter条件的集合也随之变化
                _NameFilter.NameTxt = keyWords;
                collectionView.Refresh();
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// 窗口加载完成
        /// </summary>
        private void ProjectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Data.ListCollectionView collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(lstProducts.ItemsSource) as System.Windows.Data.ListCollectionView;
            //2.2 缓存ListCollectionView
            if (collectionView != null)
            {
                //2.5 为ListCollectionView注册新的过虑器
                collectionView.IsLiveFiltering = true;
                // Live filtering on Name re-applies the filter when a project's Name changes, as
                // long as the items raise property change notifications.
                collectionView.LiveFilteringProperties.Add("Name");
                // An empty term lets every row through until the first search.
                _NameFilter = new ModelByNameFilter(string.Empty);
                collectionView.Filter = _NameFilter.FilterItem;
            }
            _ListDataTemplateDictionary.Clear();
            _ListDataTemplateDictionary[ListSortDirection.Ascending] = Resources["AscSortHeaderTemplate"] as DataTemplate;
            _ListDataTemplateDictionary[ListSortDirection.Descending] = Resources["DescSortHeaderTemplate"] as DataTemplate;
            // Both radio buttons share one handler, which reads their checked states rather than
            // the sender.
            rbtnThumbnail.Click += RbtnView_Click;
            rbtnDetails.Click += RbtnView_Click;
            LoadADAsync();
            //是否授权
            if(_ProjectViewModule.IsPromotion)
            {
                // When the view model reports promotion, row 0, which is the row the ad checkbox
                // toggles, is collapsed to zero height.
                layoutGrid.RowDefinitions[0].Height = new GridLength(0d, GridUnitType.Pixel);
            }
        }
        /// <summary>
        /// 窗口退出前
        /// </summary>
        private void ProjectWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Messenger.Default.Unregister(this) removes every token this window registered,
            // including the Close lambda, so no further messages reach it.
            _PluginController.Dispose();
            Messenger.Default.Unregister(this);
        }
        /// <summary>
        /// 显示后
        /// </summary>
        /// <param name="e"></param>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // The update check runs only after the first render, so any message it sends arrives
            // once the window is visible.
            ShowCheckingOnline();
        }
        /// <summary>
        /// 关闭后
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // The view model closes its project after the window has closed; base.OnClosed then
            // raises the Closed event.
            _ProjectViewModule.CloseProject();
            base.OnClosed(e);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Captured before base.OnClosing raises the Closing event, so a cancel set afterwards
            // by a Closing handler is not reflected in Result.
            Result = !e.Cancel;
            base.OnClosing(e);
        }
        /// <summary>
        /// 属性列名排序
        /// </summary>
        private void Sort_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are routed up from the header, so OriginalSource identifies it; header areas
            // with no Column are ignored.
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            //如果点击的正常表头
            if (headerClicked != null && headerClicked.Column != null)
            {
                //如果正好点击的视图当前排序列
                if (_SortColumn == headerClicked)
                {
                    // Clicking the same column again flips the direction, for example from
                    // Ascending to Descending.
                    _SortDirection = _SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
                else
                {
                    if (_SortColumn != null && _SortColumn.Column != null)
                    {
                        // Removes the marker template from the previously sorted column, so only
                        // one header shows a sort arrow.
                        _SortColumn.Column.HeaderTemplate = null;
                    }
                    _SortColumn = headerClicked;
                    _SortDirection = ListSortDirection.Ascending;
                }
                headerClicked.Column.HeaderTemplate = _ListDataTemplateDictionary[_SortDirection];
                //复制表头标题值
                string sortBy = string.Empty;
                //按照表头数据列和模型属性关系表查询对应的模型属性
                if (!_HeaderDictionary.TryGetValue(_SortColumn.Column.Header.ToString(), out sortBy))
                {
                    // A header with no mapping is logged and leaves the existing sort descriptions
                    // unchanged.
                    m_logger.Log(LogType.Error, "Sorting failed，Column name not found:" + _SortColumn.Column.Header.ToString() + " Corresponding properties");
                    return;
                }

                // The sender is cast to ListView; its default view is the one DoSearch filters, so
                // sorting and filtering apply together.
                ICollectionView dataView = System.Windows.Data.CollectionViewSource.GetDefaultView((sender as ListView).ItemsSource);

                // Clearing first keeps a single sort key; without it, each click would add another
                // secondary key.
                dataView.SortDescriptions.Clear();
                dataView.SortDescriptions.Add(new SortDescription(sortBy, _SortDirection));
            }
        }
        /// <summary>
        /// 搜索框TextChanged事件
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The term is read from the view model's SearchTxt rather than from the sender.
            DoSearch(_ProjectViewModule.SearchTxt);
        }
        private void chpromotion_Click(object sender, RoutedEventArgs e)
        {
            // Checked hides the ad: the row height goes to zero, the view is detached and the
            // browser is navigated away.
            if (chpromotion.IsChecked.GetValueOrDefault())
            {
                layoutGrid.RowDefinitions[0].Height = new GridLength(0d, GridUnitType.Pixel);
                webBrowser.Content = null;
                //加载一个空白页面以停止网页播放
                _PluginController.BrowserPlugin?.RefershView("https://about.html");
                _UserOperateData.GeneralOperate("Hide Ad", "Hide Ad");
            }
            else
            {
                // Unchecked restores row 0 to a fixed 1000-pixel height even when there is no URL;
                // the view is reattached and reloaded only if LoadADAsync obtained a URL.
                layoutGrid.RowDefinitions[0].Height = new GridLength(1000d, GridUnitType.Pixel);
                if (!string.IsNullOrEmpty(_AdvertUrl))
                {
                    webBrowser.Content = _PluginController.BrowserPlugin?.View;
                    _PluginController.BrowserPlugin?.RefershView(_AdvertUrl);
                    _UserOperateData.GeneralOperate("Display Ad", "Display Ad");
                }
            }
        }
        /// <summary>
        /// 事改变视图方式事件
        /// </summary>
        private void RbtnView_Click(object sender, RoutedEventArgs e)
        {
            // If both report checked, the thumbnail style wins; if neither is checked, the style
            // is left as it was.
            if (rbtnThumbnail.IsChecked.GetValueOrDefault())
            {
                lstProducts.Style = this.FindResource("ThumbnailGridViewStyle") as Style;
                return;
            }

            if (rbtnDetails.IsChecked.GetValueOrDefault())
            {
                lstProducts.Style = this.FindResource("ListGridViewStyle") as Style;
            }
        }
        #endregion
    }

    /// <summary>
    /// 可通过条件检索的Filter
    /// </summary>
    class ModelByNameFilter
    {
        /// <summary>
        /// The window keeps one instance and changes NameTxt, so the delegate given to Filter never
        /// has to be replaced.
        /// </summary>
        public ModelByNameFilter(string nameTxt)
        {
            NameTxt = nameTxt;
        }

        public string NameTxt
        {
            set;
            get;
        }
        //item是ListView中的每一行
        public bool FilterItem(object item)
        {
            //如果查询条件为空，显示所有行
            if (string.IsNullOrEmpty(NameTxt))
            {
                return true;
            }
            // While a term is set, items that are not RecentProjectModel are hidden. Matching
            // lowercases both sides and tests for a substring, so the term "trip" matches "Summer
            // Trip".
            MovieMaker.Models.Model.ProjectManagementModel.RecentProjectModel recentProject = item as MovieMaker.Models.Model.ProjectManagementModel.RecentProjectModel;
            if (recentProject == null)
            {
                return false;
            }
            //如果包含查询的内容，则返回True，忽略大小写
            return recentProject.Name.ToLower().Contains(NameTxt.ToLower());
        }
    }

}
