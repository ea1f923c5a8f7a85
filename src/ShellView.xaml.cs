/*
 * The main window: the constructor takes its services from the application container, hooks
 * window, drag-and-drop and messenger events, and loads the modules. It also shows the property
 * editor for the current timeline selection, and AddMenuItem builds the radio-button module menu.
 * Most actions leave the window as Messenger messages keyed by MessageTokenType, so their effects
 * live with whoever registers for those tokens. A hover over the pan-and-zoom button is routed
 * through an EventQueue with delay m_delay before PreviewHandler sends the help-video notice
 * inside Dispatcher.Invoke. Closing stops playback, then either hands the close to the
 * unsaved-project handler or clears the project, and disposes the plugin controller either way.
 */
using MVVMLight.Messaging;
using WelteTra.AppStart;
using WelteTra.ViewModels;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Base;
using MovieMaker.Config;
using MovieMaker.Config.Model;
using MovieMaker.Communication;
using MovieMaker.Controls;
using MovieMaker.DependencyInjection;
using MovieMaker.GuideService.Interfaces;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models.Model;
using MovieMaker.MVVM;
using MovieMaker.Plugin;
using MovieMaker.Themes;
using MovieMaker.UICommon.Helper;
using MovieMaker.UICommon.ITF;
using System.Windows.Media.Animation;
using MovieMaker.UICommon;
using WelteTra.DropCenter;
using WelteTra.Views;
using MovieMaker.Models;
using WelteTra.Infrastructure;
using WelteTra.Properties;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Forms = System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WelteTra.Utils;
using WelteTra.Services;
using MovieMaker.Models.JsonModels;
using MovieMaker.StoryTimeline.TimeLine;
using WelteTra.Modules.PlayerMainModel;
using WelteTra.Modules.PropertyEffectModule;
using WelteTra.Modules.PropertyEffectModule.Service;
namespace WelteTra
{
    /// <summary>
    /// <see cref="ShellView"/> is the interaction logic for ShellView.xaml.
    /// </summary>
    public partial class ShellView : IShellView
    {
        #region Override Method

        protected override Type VMType => typeof(ShellVM);

        #endregion

        #region Fields
        private Window minWindow;
        private EventQueue m_previewEventQueue;
        /// <summary>
        /// Set and cleared by the pan-and-zoom hover handlers and read in PreviewHandler, so a
        /// hover that ends before the queued call runs sends nothing.
        /// </summary>
        private volatile bool m_isMouseOver;
        private IUserOperateData m_userOperateData;
        private IProjectManager m_projectManager;
        private IPluginController m_pluginController;
        private IRecentProject m_recentProject;
        private IShowModalBox m_showModalBox;
        private IGuideService _guideService;

        /// <summary>
        /// Guards ContentRendered so device info is recorded only on the first render of this
        /// window.
        /// </summary>
        bool isFrist = true;
        /// <summary>
        /// Delay handed to the EventQueue before PreviewHandler runs for a hover.
        /// </summary>
        private readonly int m_delay = 1000;

        #endregion

        public ShellView()
        {
            InitializeComponent();
            // In the designer the constructor stops here, with no services, events or messages
            // wired.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            
            m_logger = Application.Current.GetService<ILog>();
            m_userOperateData = Application.Current.GetService<IUserOperateData>();
            m_projectManager = Application.Current.GetService<IProjectManager>();
            m_pluginController = Application.Current.GetService<IPluginController>();
            m_recentProject = Application.Current.GetService<IRecentProject>();
            m_showModalBox = Application.Current.GetService<IShowModalBox>();
            m_showModalBox.SetMainWindow(this);

            // ContentRendered closes the loading window; Loaded starts ProjectProcess and the
            // resize hook.
            ContentRendered += ShellView_ContentRendered;
            InitGuideService();
            Loaded += MainWindow_Loaded;
            m_previewEventQueue = new EventQueue(PreviewHandler, m_delay);
            
            AllowDrop = true;
            DragEnter += ShellView_DragEnter;
            DragLeave += ShellView_DragLeave;
            Drop += ShellView_Drop;

            Messenger.Default.Register<bool>(this, EnumType.MessageTokenType.PlayMeidaOperation, PlayMainShadow);

            //得到msgswitchmodule 消息，打开查找独有素材窗口
            Messenger.Default.Register<List<MaterialModel>>(this, EnumType.MessageTokenType.FindLostOnlineResources, OnFindLostOnlineResources);
            // The shell is passed to the module loader; AddMenuItem, reachable through IShellView,
            // is where module menu entries are added.
            ModuleLoader.Load(this);
            MessengerHelper.Register<ITimeLineItem>(this, TimeLineTokenType.SelectedChanged, OnTimeLineSelectedChanged);
            // Called once with null so the property region starts collapsed and the undo and redo
            // stacks start empty.
            OnTimeLineSelectedChanged(null);
        }

        /// <summary>
        /// The property editor edits the clip selected on the timeline: a video or picture clip gets
        /// its own editor, driven by the main player; with anything else selected there is none.
        /// </summary>
        private void OnTimeLineSelectedChanged(ITimeLineItem item)
        {
            // A null item, or content that is not an AddClipContent, gives null and hides the
            // editor.
            var clip = item?.ContentData as AddClipContent;
            // The steps undone are the edited clip's own, and a slider left focused takes no
            // change from the new clip's values.
            RedoUndoManager.UndoStack.Clear();
            RedoUndoManager.RedoStack.Clear();
            Keyboard.ClearFocus();
            PropertyRegion.DataContext = clip == null ? null : new PropertyVM(clip) { PlayManager = PlayerMainVM.PlayManager };
            PropertyRegion.Visibility = clip == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void InitGuideService()
        {
            var appConfig = Application.Current.GetService<IUserConfig>();
            _guideService = Application.Current.GetService<IGuideService>();
            _guideService.SetGuideContent(FlowContent as GuideControl, appConfig);

        }


        /// <summary>
        /// 缺失的独有资源提示页面
        /// </summary>
        /// <param name="materialModels"></param>
        private void OnFindLostOnlineResources(List<MaterialModel> materialModels)
        {
            ResourcesCheckWindow.Show(materialModels);
        }

        private void PlayMainShadow(bool shadow)
        {
        }

        private void ShellView_Drop(object sender, DragEventArgs e)
        {
            ShellViewDrop.Drop(sender, e);
        }

        private void ShellView_DragLeave(object sender, DragEventArgs e)
        {
        }

        private void ShellView_DragEnter(object sender, DragEventArgs e)
        {
        }


        private void ShellView_ContentRendered(object sender, EventArgs e)
        {
            if(SingletonBase<AppContextManager>.Instance.CloseLoadingWindow!=null)
            {
                SingletonBase<AppContextManager>.Instance.CloseLoadingWindow();
            }
            // The callback is cleared after use, so a later ContentRendered cannot call it a
            // second time.
            SingletonBase<AppContextManager>.Instance.CloseLoadingWindow = null;
            Messenger.Default.Send(true, EnumType.MessageTokenType.SetLoadingWindowState);
            // Only the first render creates a DMPService and records device info.
            if (isFrist)
            {
                isFrist = false;
                var dmpService = new DMPService(m_logger, m_userOperateData);
                dmpService.RecordDeviceInfoSyn();
            }
        }


        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ProjectProcess.Instance.Start();

            ResizeEndHook.AddHook(this, OnResizeEnd);
        }

        private void OnResizeEnd()
        {
            // The empty string carries nothing; the token alone signals that a resize ended.
            Messenger.Default.Send("", EnumType.MessageTokenType.WindowStateChanged);
        }


        /// <summary>
        /// Runs after the queue delay. If the pointer has already left (m_isMouseOver false) or arg
        /// is not the expected point, visibility and video tuple, nothing is sent; otherwise the
        /// same three values go out as a new tuple.
        /// </summary>
        private void PreviewHandler(object sender, object arg)
        {
            if (m_isMouseOver)
            {
                Tuple<Point, Visibility, EnumType.HelpVideoEnum> agrs = arg as Tuple<Point, Visibility, EnumType.HelpVideoEnum>;
                if (agrs == null)
                    return;
                Dispatcher.Invoke(() =>
                {
                    Messenger.Default.Send(Tuple.Create(agrs.Item1, agrs.Item2, agrs.Item3), EnumType.MessageTokenType.TryPreviewVideoNotice);
                });
            }
        }


        #region Fields
        RadioButton firstModule = null;
        private Dictionary<string, RadioButton> m_menus = new Dictionary<string, RadioButton>();
        private string _activeModule;
        /// <summary>
        /// True until the first AddMenuItem call, which makes that module the active one.
        /// </summary>
        private bool isFirstModule = true;
        #endregion

        #region Properties
        public string ActiveModule
        {
            get { return _activeModule; }
            set { _activeModule = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add MenuControlItem to ParentControl's item source collection. The order follows 
        /// the order in which this method has called
        /// </summary>
        /// <param name="info">Menu contribution descripter</param>
        public void AddMenuItem(MenuCommand info)
        {
            // All buttons share the group "MenuButton", so checking one unchecks the others.
            var radioButton = new RadioButton();
            radioButton.GroupName = "MenuButton";

            var icon = new System.Windows.Controls.Image();
            icon.Stretch = Stretch.Fill;
            icon.Tag = info.MenuCommandInfo.ImageTag;
            radioButton.Content = info.MenuCommandInfo.ModuleName;

            radioButton.Tag = info.MenuCommandInfo.MenuType.ToString();
            radioButton.Command = info.MenuDelegateCommand;
            radioButton.CommandParameter = info.MenuCommandInfo;

            // Keyed by ModuleName for ActiveModuleByName; a duplicate name replaces the dictionary
            // entry while both buttons stay in MenuPanel.
            m_menus[info.MenuCommandInfo.ModuleName] = radioButton;
            MenuPanel.Children.Add(radioButton);
            // Only the first module added runs its command (with a null parameter, not
            // CommandParameter) and is checked; later ones wait for a click or ActiveModuleByName.
            if (isFirstModule)
            {
                firstModule = radioButton;
                firstModule.Command.Execute(null);
                firstModule.IsChecked = true;
            }
            isFirstModule = false;

            // Only the PanAndZoomModule button shows the hover help video, after m_delay; leaving
            // or clicking drops a pending one and hides the tip.
            if (info.MenuCommandInfo.ModuleName == "PanAndZoomModule")
            {
                radioButton.MouseEnter += (sender, e) =>
                {
                    m_isMouseOver = true;
                    // The bottom-right corner of the button in screen coordinates: a 120 by 40
                    // button whose top-left is at screen (10, 100), with no scaling, gives (130,
                    // 140).
                    var xy = radioButton.PointToScreen(new Point(radioButton.ActualWidth, radioButton.ActualHeight));
                    m_previewEventQueue.OnHandler(e, Tuple.Create(xy, Visibility.Visible, EnumType.HelpVideoEnum.ProjectWindowVideo));
                };
                MouseEventHandler hide = (sender, e) =>
                {
                    m_previewEventQueue.Clear();
                    m_isMouseOver = false;
                    Messenger.Default.Send(Tuple.Create(new Point(), Visibility.Collapsed, EnumType.HelpVideoEnum.ProjectWindowVideo), EnumType.MessageTokenType.TryPreviewVideoNotice);
                };
                radioButton.MouseLeave += hide;
                // Click reuses the leave handler with null event args, which hide never reads.
                radioButton.Click += (sender, e) => hide(sender, null);
            }
        }

        /// <summary>
        /// The interface entry casts its argument, so anything that is not a MenuCommand throws
        /// InvalidCastException.
        /// </summary>
        void IShellView.AddMenuItem(object info) => AddMenuItem((MenuCommand)info);

        #endregion

        /// <summary>
        /// Returns one entry keyed by width with height as value: a 1280 by 720 window gives {1280:
        /// 720}.
        /// </summary>
        public Dictionary<double, double> GetSize()
        {
            Dictionary<double, double> d = new Dictionary<double, double>();
            var h = this.Height;
            var w = this.Width;
            d.Add(w, h);
            return d;
        }

        /// <summary>
        /// An unknown name does nothing; a known one runs its command with a null parameter and
        /// checks its button, as the first module does.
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

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Without the left button pressed the move is marked handled and ignored; exceptions
            // from DragMove are swallowed.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                e.Handled = true;
                return;
            }

            try
            {
                DragMove();
            }
            catch (Exception)
            { }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The CancelEventArgs goes out as the payload of the before-close message before the
            // base class handles closing.
            Close(e);
            base.OnClosing(e);
        }
        /// <summary>
        /// Shared by OnClosing and CloseCommand_Executed; routedEvent is only forwarded as a
        /// message payload. The project is cleared only when Saved is true and Changed is false,
        /// for example saved and unchanged; an unsaved or changed project goes to the before-close
        /// handler.
        /// </summary>
        private void Close(object routedEvent)
        {
            Messenger.Default.Send(string.Empty, EnumType.MessageTokenType.StopPlayMedia);
            m_logger.Log(MovieMaker.LogFactory.LogType.Info, string.Format("close moviemaker saved:{0} changed:{1}", m_projectManager.Saved, m_projectManager.Changed));

            //关闭WelteTra时，若用户曾经保存过项目，但是在关闭之前，在项目中增加了新的iitem，则需要弹出是否需要保存当前草稿弹窗
            if (!m_projectManager.Saved || m_projectManager.Changed)
            {
                Messenger.Default.Send(routedEvent, EnumType.MessageTokenType.HandelBeforeClosedTask);
            }
            else
            {
                Messenger.Default.Send(string.Empty, EnumType.MessageTokenType.ClearCurrentProject);
                ApiClient.DeleteProjectFile();
                ProjectProcess.Instance.Clear();
                SingletonBase<AppContextManager>.Instance.Stop();
            }
            // Runs after both branches, whichever one was taken.
            m_pluginController.Dispose();
        }

        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_logger.Log(MovieMaker.LogFactory.LogType.Info, string.Format("closecommand moviemaker {0}", e.OriginalSource));
            // Forwards ExecutedRoutedEventArgs rather than CancelEventArgs as the payload, and
            // does not call Window.Close itself.
            Close(e);
        }

        /// <summary>
        /// Export of the main timeline: the export window over the main player and the main
        /// engine (DefaultContext), as the template editor opens it for its own.
        /// </summary>
        private void ExportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var exportWindow = new Modules.ExportModule.ExprotFromWPF(new Modules.ExportModule.ExportFromWPFVM(Modules.PlayerMainModel.PlayerMainVM.PlayManager, MovieMaker.Bll.CoreServices.MovieMakerClient.DefaultContext), this);
            // IsExporting is set before the dialog opens and reset in its result callback whatever
            // the result.
            MovieMaker.Common.SystemState.IsExporting = true;
            exportWindow.ShowDialog(result => MovieMaker.Common.SystemState.IsExporting = false);
        }

        protected override void OnPreviewKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);

            // Left goes out unless it comes from a text box, WinForms host or slider; unlike the
            // other keys it is still sent from a Button.
            if (e.Key == Key.Left)
            {
                if (e.OriginalSource is TextBoxBase ||
                    e.OriginalSource is System.Windows.Forms.Integration.WindowsFormsHost ||
                    e.OriginalSource is Slider)
                {
                    return;
                }
                Messenger.Default.Send(e, EnumType.MessageTokenType.OnPreviewKeyUp_Backward5s);
            }
            else if (e.OriginalSource is Button ||
                e.OriginalSource is TextBoxBase ||
                e.OriginalSource is System.Windows.Forms.Integration.WindowsFormsHost ||
                e.OriginalSource is Slider)
            {
                return;
            }
            else if (e.Key == Key.Space || e.Key == Key.Right || e.Key == Key.Return)
            {
                Messenger.Default.Send(e, EnumType.MessageTokenType.OnPreviewKeyUp_Backward5s);
            }
        }


    }
}
