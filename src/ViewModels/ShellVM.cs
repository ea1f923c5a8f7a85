/*
 * Shell view model holding the main window's shared state. This covers the busy indicator and its
 * text, and whether property editing is enabled. It also holds the preview popup's visibility and
 * offsets, the version or app-name text, and whether the register menu shows. The constructor
 * builds the menu view model and derives a version string from the executing assembly's file
 * version. It then queries the register API, whose answer can replace that text and toggle the
 * register menu. Messenger subscriptions let other parts switch property editing, refresh the
 * registration state and stop the main player.
 */
using WelteTra.Properties;
using WelteTra.Utils;
using WelteTra.Modules.MenuModule.ViewModels;
using WelteTra.Modules.PlayerMainModel;
using MovieMaker.Bridge;
using MovieMaker.Bridge.Models;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.MVVM;
using MovieMaker.StoryTimeline;
using MovieMaker.UICommon;
using MovieMaker.UICommon.ITF;
using MVVMLight.Messaging;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;


namespace WelteTra.ViewModels
{
    /// <summary>
    /// shell view model
    /// </summary>
    public class ShellVM : ViewModelBase
    {
        private bool _propertyEditEnable = true;
        private bool _isBusy;
        private string _busyContent;
        private Visibility _busyControlVisibility;
        private Visibility _RegisterMenuVisibility = Visibility.Collapsed;
        private string productVersion;
        public bool PropertyEditEnable
        {
            set => SetProperty(ref _propertyEditEnable, value);
            get => _propertyEditEnable;
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Visibility is set before the equality check, so assigning IsBusy always aligns
                // the busy control with it, even when the flag itself is unchanged.
                BusyControlVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        public string BusyContent
        {
            get => _busyContent;
            set
            {
                if (value == _busyContent)
                {
                    return;
                }

                _busyContent = value;
                OnPropertyChanged(() => BusyContent);
            }
        }

        public Visibility BusyControlVisibility
        {
            get => _busyControlVisibility;
            set
            {
                if (_busyControlVisibility == value)
                {
                    return;
                }

                _busyControlVisibility = value;
                OnPropertyChanged(() => BusyControlVisibility);
            }
        }
        public Visibility RegisterMenuVisibility
        {
            get => _RegisterMenuVisibility;
            set=> SetProperty(ref _RegisterMenuVisibility, value);
        }

        #region 预览窗口显示设置
        /// <summary>
        /// 预览窗体是否显示
        /// </summary>
        private bool _PreviewVisibilty;
        public bool PreviewVisibilty
        {
            get
            {
                return _PreviewVisibilty;
            }
            set
            {
                SetProperty(ref _PreviewVisibilty, value);
            }
        }
        /// <summary>
        /// 预览窗体位置
        /// </summary>
        private double _PreviewHorizontalOffset;
        public double PreviewHorizontalOffset
        {
            get
            {
                return _PreviewHorizontalOffset;
            }
            set
            {
                SetProperty(ref _PreviewHorizontalOffset, value);
            }
        }
        /// <summary>
        /// 预览窗体垂直位置
        /// </summary>
        private double _PreviewVerticalOffset;
        public double PreviewVerticalOffset
        {
            get
            {
                return _PreviewVerticalOffset;
            }
            set
            {
                SetProperty(ref _PreviewVerticalOffset, value);
            }
        }

        #endregion

        /// <summary>
        /// 版本号
        /// </summary>
        public string ProductVersion
        {
            get
            {
                return productVersion;
            }
            set => SetProperty(ref productVersion, value);
        }


        /// <summary>
        /// The File and Help menu; it assigns AppCommands and ProjectCommands, which the menu binds.
        /// </summary>
        public MenuVM MenuVM { get; }

        #region public methods of instance

        public ShellVM()
        {
            MenuVM = (MenuVM)ViewModelFactory.Create(typeof(MenuVM));
            // Setting false through the property already collapses the busy control, so the next
            // line changes nothing.
            IsBusy = false;
            BusyControlVisibility = Visibility.Collapsed;
            // 获取版本号。
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            // A zero build part is left out: file version 3.2.0 gives "3.2", while 3.2.5 gives
            // "3.2.5"; the revision part is never shown.
            if (ver.ProductBuildPart == 0)
            {
                // Written to the field, so no change notification is raised during construction.
                productVersion = String.Format("{0}.{1}", ver.ProductMajorPart, ver.ProductMinorPart);
            }
            else
            {
                productVersion = String.Format("{0}.{1}.{2}", ver.ProductMajorPart, ver.ProductMinorPart, ver.ProductBuildPart);
            }

            // A successful register call replaces this version text with the returned AppName.
            UpdateAppName();

            Messenger.Default.Register<bool>(this, TimeLineTokenType.PropertyEditEnable, new Action<bool>((bool param) =>
            {
                PropertyEditEnable = param;
            }));
            // The bool carried by UpdateAppName is ignored; any such message re-queries the
            // registration state.
            Messenger.Default.Register<bool>(this, MessageTokenType.UpdateAppName, new Action<bool>((bool param) =>
            {
                UpdateAppName();
            }));
            // The main player stops before the program ends.
            Messenger.Default.Register<string>(this, MessageTokenType.StopPlayMedia, StopMainPlayer);
            // Clearing the current project also stops the main player; the string sent with either
            // token is not used.
            Messenger.Default.Register<string>(this, MessageTokenType.ClearCurrentProject, StopMainPlayer);
        }

        private void StopMainPlayer(string param)
        {
            // Nothing happens when no play manager exists.
            PlayerMainVM.PlayManager?.Stop();
        }

        private void UpdateAppName()
        {
            var requestEntityOfIsTry = new RequestEntity()
            {
                Path = "Register.IsRegister",
            };
            var registerResponse = Entry.Instance.CallApi(requestEntityOfIsTry)?.Data as RegisterResponseEntity;
            // Without a response, or with Data of another type, both the menu visibility and the
            // version text keep their current values.
            if (registerResponse != null)
            {
                // The register menu shows only while the app is not registered.
                RegisterMenuVisibility = registerResponse.IsRegister ? Visibility.Collapsed : Visibility.Visible;
                ProductVersion = registerResponse.AppName;
            }
        }
        #endregion
    }
}
