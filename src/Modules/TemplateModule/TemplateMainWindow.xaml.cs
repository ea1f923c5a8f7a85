/*
 * Shows a list of templates that can be narrowed by a name search, and closes itself on request.
 * The constructor makes the view model the DataContext, registers messenger handlers for searching
 * and closing, pauses the player and shrinks the window to fit the screen. SetFilter runs once the
 * window has loaded and again when the navigation list selection changes. It attaches a NameFilter
 * to the default collection view of DetailList's items. DoSearch then puts the search text into
 * that filter and refreshes the view. The close buttons send C_EditWindowShow only when the window
 * was built with sendMsgFlag true.
 */
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model.EnumType;
using WelteTra.AppStart;
using WelteTra.Modules.TemplateModule.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MVVMLight.Messaging;

namespace WelteTra.Modules.TemplateModule
{
    /// <summary>
    /// TemplateMainWindow.xaml
    /// </summary>
    public partial class TemplateMainWindow : Window, IView
    {
        public TemplateMainWindow(bool sendMsgFlag=true)
        {
            InitializeComponent();
            // An owned window stays above the main window and is minimized along with it.
            Owner = Application.Current.MainWindow;
            m_sendMsgFlag = sendMsgFlag;
            m_vm = new ViewModels.TemplateMainWindowVM();
            m_vm.View = this;
            this.DataContext = m_vm;
            Messenger.Default.Register<string>(this, "Tpl_Token_DoSearch", DoSearch);
            Messenger.Default.Register<string>(this, "Tpl_Token_CloseTemplateMainWindow", (args) =>
            {
                Close();
            });
            // Removes every messenger registration made for this window, so the search and close
            // tokens no longer call into it once it is unloaded.
            this.Unloaded += (s, e) =>
                {
                    Messenger.Default.Unregister(this);
                };

            // The filter is attached only after load; NavList_SelectionChanged ignores selection
            // changes that arrive before this.
            Loaded += (s, e) =>
                {
                    SetFilter();
                };

            var player = SingletonBase<AppContextManager>.Instance.Resolve<IPlay>();
            player.Pause();

            // Forwards wheel input from the detail list.
            UseTheScrollViewerScrolling(DetailList);
            // Clamps each dimension separately: a screen height of 768 and a window height of 900
            // give 768, while a narrower window keeps its width.
            var screen= ScreenUtil.GetCurrentScreenSize(Application.Current.MainWindow, true);
            if (screen.Height<this.Height)
            {
                this.Height = screen.Height;
            }
            if (screen.Width<this.Width)
            {
                this.Width = screen.Width;
            }

        }

        private NameFilter m_filter;
        private TemplateMainWindowVM m_vm;
        private bool m_sendMsgFlag;
        /// <summary>
        /// Does nothing until SetFilter has created m_filter. Refresh runs FilterItem again for
        /// every item, and Count is then the number left after filtering, so SearchResult becomes
        /// visible only when no template matches.
        /// </summary>
        private void DoSearch(string keyWords)
        {
            System.Windows.Data.ListCollectionView filerView = CollectionViewSource.GetDefaultView(DetailList.ItemsSource) as ListCollectionView;
            if (null != filerView)
            {
                if (m_filter==null)
                {
                    return;
                }
                m_filter.NameTxt = keyWords;
                filerView.Refresh();
                m_vm.SearchResult = filerView.Count == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // TemplateModule opens this window with the flag set to false, so closing it from the
            // menu path sends no message.
            if (m_sendMsgFlag)
            {
                Messenger.Default.Send<string>(string.Empty, MessageTokenType.C_EditWindowShow);
            }
            Close();
        }

        private void btnFullFeatureMode_Click(object sender, RoutedEventArgs e)
        {
            if (m_sendMsgFlag)
            {
                Messenger.Default.Send<string>(string.Empty, MessageTokenType.C_EditWindowShow);
            }
            Close();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove is called only while the left button is down; other moves are marked
                // handled and leave the window in place.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    e.Handled = true;
                    return;
                }
                this.DragMove();
            }
            catch (Exception)
            {

            }
        }

        private void txtBxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Uses the view model's SearchTxt, not the TextBox's own text.
            DoSearch(m_vm.SearchTxt);
        }

        public string ModuleName
        {
            get { return "TemplateModule"; }
        }

        public string RegionName
        {
            get { return MovieMaker.Infrastructure.Enums.RegionNames.None; }
        }

        void IView.Activate()
        {
        }

        private void NavList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoaded)
            {
                e.Handled = true;
                return;
            }
            SetFilter();
        }

        /// <summary>
        /// Each call replaces the view's filter with a new NameFilter whose text is empty. DoSearch
        /// then applies the current search text again, so a new filter keeps the search. Live
        /// filtering on Name re-evaluates an item when its Name changes, without an explicit
        /// Refresh.
        /// </summary>
        void SetFilter()
        {
            System.Windows.Data.ListCollectionView filerView = CollectionViewSource.GetDefaultView(DetailList.ItemsSource) as ListCollectionView;
            if (null != filerView)
            {

                filerView.IsLiveFiltering = true;
                filerView.LiveFilteringProperties.Add("Name");
                m_filter = new NameFilter(string.Empty);
                filerView.Filter = m_filter.FilterItem;
                DoSearch(m_vm.SearchTxt);
            }
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            
            // Raises a copy of each wheel event as MouseWheel on the element itself, so it bubbles
            // from there to enclosing elements. The original preview event is left unhandled.
            fElement.PreviewMouseWheel += (sender, e) =>
            {
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                 eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                 eventArg.Source = sender;
                 fElement.RaiseEvent(eventArg);
            };
           
        }
    }


    internal class NameFilter
    {
        public string NameTxt { get; set; }
        public NameFilter(string nameTxt)
        {
            NameTxt = nameTxt;
        }

        /// <summary>
        /// Matches a case-insensitive substring of the template's Name: with NameTxt "trip", a
        /// template named "Summer Trip" passes. An empty or null NameTxt passes every item. Items
        /// that are not TemplateModel are always rejected.
        /// </summary>
        public bool FilterItem(object item)
        {
            if (string.IsNullOrEmpty(NameTxt))
            {
                return true;
            }
            var model = item as MovieMaker.Models.Model.Templates.TemplateModel;
            if (null == model)
            {
                return false;
            }
            
            return model.Name.ToLower().Contains(NameTxt.ToLower());
        }
    }
}
