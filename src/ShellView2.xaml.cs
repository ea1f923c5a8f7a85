/*
 * Main window that hosts the menu bars and regions, and coordinates modal dialogs, closing and a
 * hover preview. Each menu command from navigation becomes a radio button in the left or right
 * menu. The first button added is executed and checked at once, and buttons are kept by module
 * name so a module can be re-activated later. ShowModalBox records the open dialog; the minimize
 * message handler and StateChanged use that record to hide the dialog, and any window active at
 * that moment, while minimized and to show them again on restore. Both close paths go through
 * Close, which either asks for the save dialog or broadcasts shutdown messages and stops the
 * application context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MVVMLight.Messaging;
using WelteTra.AppStart;
using WelteTra.CustomControls;
using WelteTra.DialogViews;
using WelteTra.Modules.TemplateModule;
using WelteTra.Utils;
using WelteTra.Views;
using MovieMaker.Bll.Repostories;
using MovieMaker.Bll.Services;
using MovieMaker.Common;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Utls;
using WelteTra.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MovieMaker.Models.Model.EnumType;
using DragEventArgs = System.Windows.DragEventArgs;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace WelteTra
{
    /// <summary>
    /// ShellView2.xaml 的交互逻辑
    /// </summary>
    public partial class ShellView2 : BaseWindow, IShellView
    {
        #region Fileds

        /// <summary>
        /// menu items dictionary
        /// </summary>
        private readonly Dictionary<string, RadioButton> m_menus = new Dictionary<string, RadioButton>();

        /// <summary>
        /// The first button registered; AddMenuItem executes its command and checks it right away.
        /// </summary>
        private RadioButton firstModule;

        /// <summary>
        /// first moduele
        /// </summary>
        private bool isFirstModule = true;

        /// <summary>
        /// active module name
        /// </summary>
        private string _activeModule;

        /// <summary>
        /// Fed by the PanAndZoomModule button's MouseEnter. When the queue calls PreviewHandler,
        /// that handler checks m_isMouseOver again, so a hover that was ended by MouseLeave or
        /// Click shows no tip.
        /// </summary>
        private EventQueue m_previewEventQueue;

        /// <summary>
        /// Marked volatile because PreviewHandler reads it and then sends its message through
        /// Dispatcher.Invoke.
        /// </summary>
        private volatile bool m_isMouseOver;

        private readonly int m_delay = 1000;

        /// <summary>
        /// The window that was active when the minimize message arrived. The minimize handler hides
        /// it, and StateChanged shows it again on restore and then clears it.
        /// </summary>
        private Window minWindow;

        /// <summary>
        /// Both are set by ShowModalBox, and maskPanel is cleared when its dialog closes. The state
        /// handlers hide and show the dialog only when maskPanel is set and currentElement is a
        /// Window.
        /// </summary>
        private MaskPanel maskPanel;
        private FrameworkElement currentElement;

        #endregion

        #region Properties

        /// <summary>
        /// active module name
        /// </summary>
        public string ActiveModule
        {
            get { return _activeModule; }
            set { _activeModule = value; }
        }

        #endregion

        #region Ctor

        public ShellView2()
        {
            InitializeComponent();

            // On the window-status message, when a modal Window is open it hides that dialog and
            // the active window. It then re-enables this window's native handle, which the owned
            // modal dialog had disabled, so the shell can minimize. The shell is minimized whether
            // or not a dialog is open.
            Messenger.Default.Register<object>(this, MessageTokenType.ShellViewWindowStatus, t =>
            {
                if (maskPanel != null && currentElement is Window)
                {
                    var cur_window = currentElement as Window;
                    // Captures whichever window has focus at this moment, which may be the dialog,
                    // the mask panel or another window, so StateChanged can show it again on
                    // restore.
                    minWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
                    if (cur_window.IsVisible)
                    {
                        cur_window.Visibility = Visibility.Collapsed;
                    }
                    if (minWindow != null && minWindow.IsVisible)
                    {
                        minWindow.Visibility = Visibility.Collapsed;
                    }
                    UnsafeMethodNative.EnableWindow(new WindowInteropHelper(this).Handle, true);
                }
                // This change of state runs ShellView2_StateChanged's minimized branch as well.
                this.WindowState = WindowState.Minimized;
            });

            StateChanged += ShellView2_StateChanged;
            ContentRendered += ShellView2_ContentRendered;
            this.Loaded += (sender, e) =>
                {
                    // Starts the project process when the window loads; the no-save close path
                    // clears it again.
                    ProjectProcess.Instance.Start();
                };
            m_previewEventQueue = new EventQueue(PreviewHandler, m_delay);

            // Sizes the shell to the screen that ScreenUtil reports for the application's main
            // window.
            var size = ScreenUtil.GetCurrentScreenSize(Application.Current.MainWindow, false);
            this.Width = size.Width;
            this.Height = size.Height;

        }

        private void ShellView2_ContentRendered(object sender, EventArgs e)
        {
            // CloseLoadingWindow is an optional delegate; when it is set, the loading window
            // closes once this window has rendered its content.
            if (SingletonBase<AppContextManager>.Instance.CloseLoadingWindow != null)
                SingletonBase<AppContextManager>.Instance.CloseLoadingWindow();

            // The isFrist flag lets the recent-project check run only on the first call.
            if (isFrist)
            {
                isFrist = false;
                // When no recent project exists, the video gallery is requested instead of opening
                // a project.
                if (RecentProjectRepository.ExistRecentProject() == null)
                {
                    Messenger.Default.Send<string>("shellView", MessageTokenType.ShowVideoGallery);
                }
            }

        }

        private void ShellView2_StateChanged(object sender, EventArgs e)
        {
            // On restore, shows the dialog and the window captured by the minimize handler again.
            // minWindow is cleared only when it was collapsed, so a window that is still visible
            // stays recorded.
            if (this.WindowState != WindowState.Minimized)
            {
                if (maskPanel != null && currentElement is Window)
                {
                    var cur_window = currentElement as Window;
                    if (cur_window.Visibility == Visibility.Collapsed)
                    {
                        cur_window.Visibility = Visibility.Visible;
                    }
                    if (minWindow != null)
                    {
                        if (minWindow.Visibility == Visibility.Collapsed)
                        {
                            minWindow.Visibility = Visibility.Visible;
                            minWindow = null;
                        }
                    }


                }
            }
            else
            {
                // A minimize that does not come through the messenger, such as the title bar,
                // hides only the dialog. minWindow is set only by the messenger handler.
                if (maskPanel != null && currentElement is Window)
                {
                    var cur_window = currentElement as Window;
                    if (cur_window.IsVisible)
                    {
                        cur_window.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }



        /// <summary>
        /// Runs when the preview queue fires. A payload that is not a Tuple&lt;Point, Visibility,
        /// HelpVideoEnum&gt; is ignored; otherwise the same values are sent as a tip image on the
        /// UI thread.
        /// </summary>
        void PreviewHandler(object sender, object arg)
        {
            if (m_isMouseOver)
            {
                var agrs = arg as Tuple<Point, Visibility, HelpVideoEnum>;
                if (agrs != null)
                {
                    Action action = () =>
                    {
                        Messenger.Default.Send(Tuple.Create(agrs.Item1, agrs.Item2, agrs.Item3), MessageTokenType.NewTipImage);
                    };
                    this.Dispatcher.Invoke(action);
                }
            }
        }

        #endregion



        #region Events

        /// <summary>
        /// close handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, string.Format("closecommand moviemaker {0}", e.OriginalSource));
            Close(e);
        }


        /// <summary>
        /// Both the close command and the Closing event funnel into Close, which passes their event
        /// args on to the message receivers.
        /// </summary>
        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "closing moviemaker");

            Close(e);
        }

        private void Close(object routedEvent)
        {
            //取消缩略图预览窗口的显示
            Messenger.Default.Send<string>(string.Empty, MessageTokenType.DisableTipWindow);

            // Being in edit state counts as an unsaved change, and the OR keeps a Changed flag
            // that is already true.
            SingletonBase<ProjectManagerImpl>.Instance.Changed = SingletonBase<ProjectManagerImpl>.Instance.Changed || SystemState.IsEditState;

            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, string.Format("close moviemaker saved:{0} changed:{1} editstate:{2}",
                   SingletonBase<ProjectManagerImpl>.Instance.Saved, SingletonBase<ProjectManagerImpl>.Instance.Changed, SystemState.IsEditState));

            // For example, Saved true, Changed false and not in edit state take the shutdown
            // branch. If Saved is false or either change flag is set, the event args go to the
            // save dialog receiver. This method itself never cancels the close.
            if (!SingletonBase<ProjectManagerImpl>.Instance.Saved || SingletonBase<ProjectManagerImpl>.Instance.Changed)
            {

                Messenger.Default.Send<object>(routedEvent, MessageTokenType.ShowCloseSaveDialog);

            }
            else
            {
                // Order: stop the player, send the window-close message, then stop the application
                // context and clear the project process started on Loaded.
                Messenger.Default.Send<string>(string.Empty, MessageTokenType.ClosingPlayer);
                Messenger.Default.Send<Object>(routedEvent, MessageTokenType.CloseWindow);

                SingletonBase<AppContextManager>.Instance.Stop();
                ProjectProcess.Instance.Clear();
            }
        }



        #endregion

        #region Public Methods


        /// <summary>
        /// Explicit interface entry used by NavigationService.SetNavigationMetadata; an item that
        /// is not a MenuCommand throws InvalidCastException here.
        /// </summary>
        void IShellView.AddMenuItem(object info) => AddMenuItem((MenuCommand)info);

        /// <summary>
        /// Add menu item
        /// </summary>
        /// <param name="info"></param>
        public void AddMenuItem(MenuCommand info)
        {
            // All menu buttons share one GroupName, so checking one unchecks the others across
            // both menus of this window.
            var myBtn = new RadioButton { GroupName = "MenuButton", Name = "rdo" + info.MenuCommandInfo.ModuleName };

            var im = new Image { Stretch = Stretch.Fill, Tag = info.MenuCommandInfo.ImageTag };
            myBtn.Content = im;

            // A resource reference, so the button's style follows later changes to the resource
            // under BtnStyleKey.
            myBtn.SetResourceReference(StyleProperty, info.MenuCommandInfo.BtnStyleKey);
            myBtn.Tag = info.MenuCommandInfo.MenuType.ToString();
            myBtn.Command = info.MenuDelegateCommand;

            myBtn.CommandParameter = info.MenuCommandInfo;
            // Gives the menu info a back-reference to its button.
            info.MenuCommandInfo.Tag = myBtn;
            // System menu buttons go to the right menu; every other type goes to the left.
            if (info.MenuCommandInfo.MenuType == TopMenuType.SYSTEMMENU)
            {
                RightMenuView.AddMenuButton = myBtn;
            }
            else
            {
                LeftMenuView.AddMenuButton = myBtn;
            }

            // A duplicate module name replaces the lookup entry, but the earlier button stays in
            // its menu.
            m_menus[info.MenuCommandInfo.ModuleName] = myBtn;
            // Only the first button added is executed, with a null parameter rather than its
            // CommandParameter, and checked, so the first registered module loads at startup.
            if (isFirstModule)
            {
                firstModule = myBtn;
                firstModule.Command.Execute(null);
                firstModule.IsChecked = true;
            }
            isFirstModule = false;

            // Only the button of this module gets the delayed hover preview.
            if (info.MenuCommandInfo.ModuleName == "PanAndZoomModule")
            {
                myBtn.MouseEnter += (sender, e) =>
                {
                    m_isMouseOver = true;
                    var xy = myBtn.PointToScreen(new Point(myBtn.ActualWidth, myBtn.ActualHeight));
                    // Queues the button's bottom-right corner in screen coordinates together with
                    // a Visible tip request.
                    m_previewEventQueue.OnHandler(e, Tuple.Create(xy, Visibility.Visible, HelpVideoEnum.ProjectWindowVideo));
                };

                myBtn.MouseLeave += (sender, e) =>
                {
                    // Drops any queued preview, blocks late firings through the flag, and hides a
                    // tip already shown; the Click handler does the same.
                    m_previewEventQueue.Clear();
                    m_isMouseOver = false;
                    Messenger.Default.Send(Tuple.Create(new Point(), Visibility.Collapsed, HelpVideoEnum.ProjectWindowVideo), MessageTokenType.NewTipImage);//隐藏缩略图
                };
                myBtn.Click += (sender, e) =>
                {
                    m_previewEventQueue.Clear();
                    m_isMouseOver = false;
                    Messenger.Default.Send(Tuple.Create(new Point(), Visibility.Collapsed, HelpVideoEnum.ProjectWindowVideo), MessageTokenType.NewTipImage);//隐藏缩略图
                };
            }

        }

        /// <summary>
        /// Returns a one-entry dictionary with the width as key and the height as value; for
        /// example, 1920 by 1080 gives {1920: 1080}.
        /// </summary>
        public Dictionary<double, double> GetSize()
        {
            var sizeDict = new Dictionary<double, double>();
            var height = this.Height;
            var width = this.Width;
            sizeDict.Add(width, height);
            return sizeDict;
        }

        /// <summary>
        /// Called by NavigationService.RedirectToLastModule. An unknown name does nothing; a known
        /// one runs like the first module, with a null parameter, then checks the button.
        /// </summary>
        public void ActiveModuleByName(string moduleName)
        {

            RadioButton module;
            if (m_menus.TryGetValue(moduleName, out module))
            {
                module.Command.Execute(null);
                module.IsChecked = true;
            }
        }



        #endregion

        public bool? ShowModalBox(FrameworkElement contentElement)
        {
            return ShowModalBox(contentElement, null);
        }

        /// <summary>
        /// Returns false when the element is null, is not a Window, or an exception is logged.
        /// Otherwise it returns MaskPanel.ShowDialog's result. currentElement is set even for
        /// elements that are not windows, but the state handlers also require maskPanel.
        /// </summary>
        public bool? ShowModalBox(FrameworkElement contentElement, Action<bool> windowClosed)
        {

            bool? shouldContinue = false;
            currentElement = contentElement;
            try
            {
                if (contentElement != null)
                {
                    if (contentElement is Window)
                    {
                        // The mask is sized to this window's current ActualWidth and ActualHeight,
                        // and windowClosed is passed through to it.
                        maskPanel = new MaskPanel(this.ActualWidth, this.ActualHeight, contentElement as Window, windowClosed)
                        {
                            Owner = this
                        };

                        // Blocks until the mask panel closes. The state handlers run while it is
                        // open, and it is only after this returns that maskPanel is cleared.
                        shouldContinue = maskPanel.ShowDialog();
                        maskPanel = null;
                    }

                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.Message, ex);
            }
            return shouldContinue;

        }


        /// <summary>
        /// 测试DialogService
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

            var isOk = SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
            {
                Buttons = ButtonType.OK,
                DialogMessage = "21323214124",
                DialogTitle = "提示"
            });

            // Null and false both end here, so the message box appears only for an explicit true.
            if (isOk == null || !isOk.Value)
                return;

            if (isOk.Value)
                MessageBox.Show("OK");
        }


        /// <summary>
        /// 测试infomsg
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            SingletonBase<DialogService>.Instance.ShowView(new InfoMessageView("iuyfqwi ufyquwiyfiuqwfyiuqw fywiuqyf 12312312 321312315 uiqw yfuqiyf uqiwyfu 23213 421421 4结束"), new DialogOptions()
            {
                Buttons = ButtonType.OK
            });
        }


        /// <summary>
        /// 测试模板登录窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Opens the template window modally after InitTplCreateInfo; Button_Click does the
            // same with InitTplCreateInfo2.
            var win = new TemplateEditWindow();
            win.InitTplCreateInfo();
            win.ShowDialog();
        }

        private void debug1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void debug2_Click(object sender, RoutedEventArgs e)
        {
            // Closing the edit region also collapses TempPlaySpace through
            // NavigationService.CloseView.
            SingletonBase<AppContextManager>.Instance.NavService.CloseView(RegionNames.EditRegion);
        }

        private void debug3_Click(object sender, RoutedEventArgs e)
        {
            var projectWindow = new ProjectWindow(new MovieMaker.Plugin.PluginController(MovieMaker.DependencyInjection.ApplicationServiceExtensions.GetService<MovieMaker.LogFactory.ITF.ILog>(Application.Current)));
            projectWindow.Show();

        }

        private void debug4_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TextBlock_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void TextBlock_Drop(object sender, DragEventArgs e)
        {
            var textBlock = sender as TextBlock;

            if (textBlock == null)
                return;

            // Only a List<MaterialModel> payload is shown; any other drop leaves the event
            // unhandled.
            var list = e.Data.GetData(typeof(List<MaterialModel>)) as List<MaterialModel>;

            if (list != null)
            {
                var sb = new StringBuilder();
                // For example, items named A and B give the lines "2:", "A、" and "B、".
                sb.AppendLine(list.Count + ":");
                foreach (var item in list)
                {
                    sb.AppendLine(item.DisplayName + "、");
                }
                textBlock.Text = sb.ToString();
                e.Handled = true;
            }
        }

        private void debug5_Click(object sender, RoutedEventArgs e)
        {
        }

        private void debug6_Click(object sender, RoutedEventArgs e)
        {
            SingletonBase<AppContextManager>.Instance.NavService.CloseView(RegionNames.TextEditRegion);
        }

        private void debug7_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
        }

        private void BaseWindow_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// A preview override, so it sees key-ups before focused children do. Only Space, Left,
        /// Right and Return are broadcast; other keys pass through.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);

            if (e.Key == System.Windows.Input.Key.Space || e.Key == System.Windows.Input.Key.Left ||
                e.Key == System.Windows.Input.Key.Right || e.Key == System.Windows.Input.Key.Return)
            {
                Messenger.Default.Send(e, MessageTokenType.OperationByKey);
            }
        }

        private bool isFrist = true;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var win = new TemplateEditWindow();
            win.InitTplCreateInfo2();
            win.ShowDialog();
        }
    }
}
