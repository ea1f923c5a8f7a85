/*
 * Runs the software-update dialog through its stages: checking, update found or none, downloading
 * with progress, and download complete. Five Visibility properties act as a state switch: each
 * Show method makes one panel visible and collapses the rest. The window is its own DataContext,
 * so the XAML binds to these properties and to the version and description strings. The
 * constructor subscribes to the ApplicationUpdate singleton's progress, completion and error
 * events. Loaded then either starts the download at once, runs a background version check, or
 * shows a response supplied by the caller. Every close goes through OnClosed, which stops the
 * update download.
 */
using WelteTra.Services;
using MovieMaker.Bridge.SingleFlow.Update;
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;
using MovieMaker.DependencyInjection;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Themes;
using MovieMaker.UICommon.Dialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace WelteTra.Modules.MenuModule.Views
{
    /// <summary>
    /// CheckUpdateWindowxaml.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateWindowxaml : MetroWindow, INotifyPropertyChanged
    {
        #region private field
        private String m_updateVersion;
        private String m_currentVersion;
        private string _versionInfo = null;
        private string _checkingError = null;
        private string _updateDescreption;
        private int _updateProgress = 0;
        private System.Collections.Generic.List<string> _UpgradeInfos;
        private Visibility _findUpdateVisible;
        private Visibility _noUpdateVisible;
        private Visibility _downLoadUpdateVisible;
        private Visibility _checkingUpdateVisible;
        private Visibility _DownLoadFullVisible;
        readonly IDialogService m_dialogService = null;
        private ILog m_logger = null;
        /// <summary>
        /// The version-check response, either passed to the constructor or filled by CheckUpdate.
        /// FullyDownLoadPath is added when the download finishes, and the apply and cancel buttons
        /// read it.
        /// </summary>
        private UpdateResponseEntity _UpdateReponseEntity = null;
        /// <summary>
        /// When true, Loaded skips the check and goes straight to downloading.
        /// </summary>
        private bool _autoStart=false;
        #endregion

        #region public field
        public event PropertyChangedEventHandler PropertyChanged;
        public bool ApplyUpdates { get; private set; }


        public List<string> UpgradeInfos
        {
            get
            {
                return this._UpgradeInfos;
            }
            set
            {
                this._UpgradeInfos = value;
                this.OnPropertyChanged("UpgradeInfos");
            }
        }

        public Visibility FindUpdateVisible
        {
            get { return _findUpdateVisible; }
            set
            {
                // An unchanged value raises no event, and the other Visibility properties and
                // UpdateProgress follow the same rule. UpgradeInfos, UpdateDescription,
                // VersionInfo and CheckingError always raise it.
                if (value == _findUpdateVisible)
                {
                    return;
                }
                _findUpdateVisible = value;
                OnPropertyChanged("FindUpdateVisible");
            }
        }

        public Visibility NoUpdateVisible
        {
            get { return _noUpdateVisible; }
            set
            {
                if (value == _noUpdateVisible)
                {
                    return;
                }
                _noUpdateVisible = value;
                OnPropertyChanged("NoUpdateVisible");
            }
        }

        public Visibility DownLoadUpdateVisible
        {
            get { return _downLoadUpdateVisible; }
            set
            {
                if (value == _downLoadUpdateVisible)
                {
                    return;
                }
                _downLoadUpdateVisible = value;
                OnPropertyChanged("DownLoadUpdateVisible");
            }
        }

        public Visibility CheckingUpdateVisible
        {
            get { return _checkingUpdateVisible; }
            set
            {
                if (value == _checkingUpdateVisible)
                {
                    return;
                }
                _checkingUpdateVisible = value;
                OnPropertyChanged("CheckingUpdateVisible");
            }
        }

        public Visibility DownLoadFullVisible
        {
            get { return _DownLoadFullVisible; }
            set
            {
                if (value == _DownLoadFullVisible)
                {
                    return;
                }
                _DownLoadFullVisible = value;
                OnPropertyChanged("DownLoadFullVisible");
            }
        }

        public int UpdateProgress
        {
            get { return _updateProgress; }
            set
            {
                if (value == _updateProgress)
                {
                    return;
                }
                _updateProgress = value;
                OnPropertyChanged("UpdateProgress");
            }
        }

        public string UpdateDescription
        {
            get { return _updateDescreption; }
            set
            {
                _updateDescreption = value;
                OnPropertyChanged("UpdateDescription");
            }
        }



        public string VersionInfo
        {
            get { return _versionInfo; }
            set
            {
                _versionInfo = value;
                OnPropertyChanged("VersionInfo");
            }
        }

        public string CheckingError
        {
            get { return _checkingError; }
            set
            {
                _checkingError = value;
                OnPropertyChanged("CheckingError");
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// Names are passed as literal strings, so they must match the public property names
        /// exactly or bindings will not refresh.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public CheckUpdateWindowxaml(UpdateResponseEntity entity,bool autoStart=false,bool showTaskbar=false)
        {
            InitializeComponent();
            this.m_logger = Application.Current.GetService<ILog>();
            this.m_dialogService = Application.Current.GetService<IDialogService>();
            // SingleOrDefault gives null when no window is active, leaving this dialog without an
            // owner.
            this.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            this.ShowInTaskbar = showTaskbar;

            this.Loaded += CheckUpdateWindowxaml_Loaded;
            this.Unloaded += CheckUpdateWindowxaml_Unloaded;

            // Initial state: only the checking panel is visible.
            FindUpdateVisible = Visibility.Collapsed;
            NoUpdateVisible = Visibility.Collapsed;
            DownLoadUpdateVisible = Visibility.Collapsed;
            DownLoadFullVisible = Visibility.Collapsed;
            CheckingUpdateVisible = Visibility.Visible;
            this._autoStart=autoStart;

            // The handlers are registered before Loaded fires, so progress, completion and error
            // events from a download started there reach this window.
            SingletonBase<ApplicationUpdate>.Instance.AddUpdateVersionEvent(Instance_ReportProcess,
                Instance_FullyDownloaded, Instance_DownLoadError);
            this._UpdateReponseEntity = entity;
            // A null entity leaves UpgradeInfos unset until CheckUpdate fills it.
            if (entity != null)
                UpgradeInfos = entity.UpgradeInfos;
            DataContext = this;
        }

        private void Instance_DownLoadError(Exception exception)
        {
            // On error the message is logged, then the dialog is shown and the window closed on
            // the UI thread through the Dispatcher. Closing runs OnClosed, which stops the update.
            m_logger.Log(MovieMaker.LogFactory.LogType.FATAL, exception.Message, exception);
            Dispatcher.Invoke(new Action(() =>
            {
                m_dialogService?.ShowMessageDialog(new DialogOptions
                {
                    DialogTitle = "Error",
                    Buttons = ButtonType.Ok,
                    DialogMessage = "Download Failed" +
                                    Environment.NewLine +
                                    "An error occurred while downloading the selected updates. "
                });
                this.Close();
            }));
        }


        private void Instance_FullyDownloaded(object sender, EventArgs e)
        {
            if (_UpdateReponseEntity!=null)
            {
                // The sender carries the downloaded installer path as a string. If it is not a
                // string, the path stays null and the apply button does nothing.
                _UpdateReponseEntity.FullyDownLoadPath = sender as string;
                ShowDownLoadFullyWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr, $"SolreVio MovieMaker version {_UpdateReponseEntity.UpdateInfo.LatestVersion} is fully downloaded. Would you like to install it now?");
            }
        }


        private void CheckUpdateWindowxaml_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Instance_ReportProcess(int Percentage)
        {
            this.UpdateProgress = Percentage;
        }

        private void CheckUpdateWindowxaml_Loaded(object sender, RoutedEventArgs e)
        {
            if (_autoStart)
            {
                this.CheckingUpdateVisible = Visibility.Collapsed;
                // Calling the apply handler with null arguments switches to the download panel and
                // starts the download without user input.
                btnApplayOK_Click(null,null);
            }
            else
            {
                if (this._UpdateReponseEntity==null)
                {
                    // With no response yet, the check runs on a worker thread so the UI stays
                    // responsive. Its error dialog is marshalled back through Dispatcher.Invoke.
                    Task.Run(() =>
                    {
                        CheckUpdate();
                    });
                }
                else
                {
                    // A supplied response with CheckUpdate false shows the no-update panel.
                    // Otherwise the found panel shows the supplied version text and description.
                    if (this._UpdateReponseEntity != null && !this._UpdateReponseEntity.CheckUpdate)
                    {
                        ShowNoUpdateWindow();
                    }
                    else
                    {
                        ShowFindUpdateWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr,
                            _UpdateReponseEntity.UpdateDescription);
                    }
                }
            }
        }

        public void CheckUpdate()
        {
            try
            {
                // A null response and a response with CheckUpdate false both end on the no-update
                // panel. Any exception logs, shows a dialog and closes the window.
                _UpdateReponseEntity = ApiClient.CheckVersion();
                if (this._UpdateReponseEntity != null && this._UpdateReponseEntity.CheckUpdate)
                {
                    this.UpgradeInfos = this._UpdateReponseEntity.UpgradeInfos;
                    ShowFindUpdateWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr, _UpdateReponseEntity.UpdateDescription);
                }
                else
                {
                    ShowNoUpdateWindow();
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(MovieMaker.LogFactory.LogType.FATAL, ex.Message, ex);
                Dispatcher.Invoke(new Action(() =>
                {
                    m_dialogService?.ShowMessageDialog(new DialogOptions
                    {
                        DialogTitle = "Tip",
                        Buttons = ButtonType.Ok,
                        DialogMessage = "Unable to Check for Update" +
                                        Environment.NewLine +
                                        "An error occurred while checking for software update. "
                    });
                    this.Close();
                }));

            }
        }

        private void ShowFindUpdateWindow(string versionDis, string updateDes)
        {
            FindUpdateVisible = Visibility.Visible;
            DownLoadUpdateVisible = Visibility.Collapsed;
            CheckingUpdateVisible = Visibility.Collapsed;
            NoUpdateVisible = Visibility.Collapsed;
            DownLoadFullVisible = Visibility.Collapsed;
            this.VersionInfo = versionDis;
            this.UpdateDescription = updateDes;
        }

        private void ShowNoUpdateWindow()
        {
            FindUpdateVisible = Visibility.Collapsed;
            DownLoadUpdateVisible = Visibility.Collapsed;
            CheckingUpdateVisible = Visibility.Collapsed;
            DownLoadFullVisible = Visibility.Collapsed;
            NoUpdateVisible = Visibility.Visible;
        }

        private void ShowDownLoadFullyWindow(string versionDis, string updateDes)
        {
            FindUpdateVisible = Visibility.Collapsed;
            DownLoadUpdateVisible = Visibility.Collapsed;
            CheckingUpdateVisible = Visibility.Collapsed;
            NoUpdateVisible = Visibility.Collapsed;
            DownLoadFullVisible = Visibility.Visible;
            // VersionInfo and UpdateDescription are reused here to show the completion question
            // instead of the release notes.
            VersionInfo = versionDis;
            UpdateDescription = updateDes;
        }

        #endregion

        #region event function

        private void btn_Close_Click(object sender, MouseButtonEventArgs e)
        {
        }

        private void gridHeader_MouseMove(object sender, MouseEventArgs e)
        {
            // The window moves only while the left button is held. Exceptions from DragMove are
            // logged instead of propagating.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                e.Handled = true;
                return;
            }
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                m_logger.Log(MovieMaker.LogFactory.LogType.FATAL, ex.Message, ex);
            }
        }

        private void btnDownloadCancel_Click(object sender, RoutedEventArgs e)
        {
            // Stops the download before closing; OnClosed then calls StopUpdateVersion again.
            ApiClient.StopUpdateVersion();

            this.Close();
        }

        private void btnApplayOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the found and download panels are switched here. In the auto-start case the
            // checking panel was already collapsed in Loaded.
            FindUpdateVisible = Visibility.Collapsed;
            DownLoadUpdateVisible = Visibility.Visible;
            try
            {
                // Failures thrown directly by the start call are shown here, and the window stays
                // open. Failures reported later arrive through Instance_DownLoadError, which
                // closes the window.
                ApiClient.StartUpdateVersion();
            }
            catch (Exception ex)
            {
                //下载不出来
                m_dialogService?.ShowMessageDialog(new DialogOptions
                {
                    DialogTitle = "Error",
                    Buttons = ButtonType.Ok,
                    DialogMessage = "Download Failed" +
                                    Environment.NewLine +
                                    "An error occurred while downloading the selected updates. "
                });
                m_logger.Log(MovieMaker.LogFactory.LogType.FATAL, ex.Message, ex);
            }

        }

        private void btnApplayCancel_Click(object sender, RoutedEventArgs e)
        {
            ApiClient.StopUpdateVersion();
            this.Close();
        }

        private void btnNoUseUpdateOK_Click(object sender, RoutedEventArgs e)
        {
            // The no-update, checking and close buttons all clear the stored update state before
            // closing.
            ApiClient.ClearUpdateVersion();
            this.Close();
        }

        private void btnCheckingOK_Click(object sender, RoutedEventArgs e)
        {
            ApiClient.ClearUpdateVersion();
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ApiClient.ClearUpdateVersion();
            this.Close();
        }

        private void BtnApplayUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Runs the downloaded installer with the /ISMMUPGRADE argument, then ends this process
            // with exit code 0. With no path, the click does nothing.
            if (!String.IsNullOrEmpty(_UpdateReponseEntity.FullyDownLoadPath))
            {
                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = _UpdateReponseEntity.FullyDownLoadPath,
                    Arguments = "/ISMMUPGRADE"
                };
                Process.Start(info);
                Environment.Exit(0);
            }
        }

        private void BtnCancelUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(_UpdateReponseEntity.FullyDownLoadPath))
            {
                // When an installer was downloaded, Explorer opens the download folder before the
                // window closes.
                Process.Start("explorer.exe", PathUtils.DownLoadPath);
            }

            this.Close();
        }

        private void listUpgradeInfos_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            // The wheel event is re-raised as MouseWheelEvent on scrollUpgradeInfos, so turning
            // the wheel over the list scrolls the outer scroll viewer.
            var arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = scrollUpgradeInfos
            };
            scrollUpgradeInfos.RaiseEvent(arg);
        }
        #endregion

        #region override function

        protected override void OnClosed(EventArgs e)
        {
            // Every close path reaches this override, so the download is stopped however the
            // window is closed.
            ApiClient.StopUpdateVersion();
            base.OnClosed(e);
        }

        #endregion
    }
}
