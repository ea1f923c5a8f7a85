/*
 * Runs application startup: a splash window is shown, system data is loaded on a background
 * thread, OpenGL support is checked, then the splash gives way to the main shell and the project
 * window. LoadData hands RegisterUIService to ApiClient.LoadingSystemData as a callback, and that
 * method stores the service collection that RegisterService later adds to. Services are looked up
 * from Application.Current each time they are needed. When a startup check fails, the code stops
 * native processes and ends the process with Environment.Exit, so a failed startup never returns
 * to the caller.
 */
using GalaSoft.MvvmLight.Messaging;
using WelteTra.Services;
using WelteTra.SkinManger;
using WelteTra.Views;
using MovieMaker.Common.Base;
using MovieMaker.Communication.ITF;
using MovieMaker.DependencyInjection;
using WelteTra.Components.FontPropertyEdit;
using WelteTra.Primitives.MarkupConverter;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Plugin;
using MovieMaker.PropertyEditModule;
using MovieMaker.RegistModule.ITF;
using MovieMaker.RegistModule.Impl;
using MovieMaker.UICommon;
using MovieMaker.UICommon.Dialog;
using MovieMaker.UICommon.ITF;
using MovieMaker.UICommon.Impl;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace WelteTra.AppStart
{

    /// <summary>
    /// Reached through SingletonBase.Instance; the constructor is private, so there is one shared
    /// manager for the whole startup sequence.
    /// </summary>
    public class AppContextManager : MovieMaker.Common.Base.SingletonBase<AppContextManager>
    {
        #region field
        private ILog _Logger;
        private Window _MainWindow;
        private IPluginController _ProjectPluginController;
        private AdvertView _AdvertView;
        #endregion

        public Action CloseLoadingWindow;
        public Action LoadMainWindow;

        /// <summary>
        /// These getters resolve from Application.Current's services on every access instead of
        /// caching; DecodeAccelInfo is null when no IPCContainer is registered.
        /// </summary>
        public INavigationService NavService => ApplicationServiceExtensions.GetService<INavigationService>(Application.Current);
        public IShowModalBox ShowModalBox => ApplicationServiceExtensions.GetService<IShowModalBox>(Application.Current);
        public MovieMaker.Common.Configs.HwaccelAbility DecodeAccelInfo => ApplicationServiceExtensions.GetService<IPCContainer>(Application.Current)?.DecodeAccelInfo;
        public System.Collections.Specialized.NameValueCollection AppConfig => System.Configuration.ConfigurationManager.AppSettings;
        public T Resolve<T>() where T : class => ApplicationServiceExtensions.GetService<T>(Application.Current);
        /// <summary>
        /// serviceCollection is only set inside RegisterUIService, so this needs that method to
        /// have run first.
        /// </summary>
        public void RegisterService<T>(T service) where T : class => ServiceCollectionServiceExtensions.AddSingleton(serviceCollection, service);

        private AppContextManager()
        {
            // The logger is resolved once, when Instance is first touched, so ILog must already be
            // registered by then; every later use of _Logger depends on it.
            _Logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
        }

        public void CheckUpdate()
        {
            // Runs on the caller's thread, so ShowStartWindow shows the splash only after this
            // returns.
            SingletonBase<ApplicationUpdate>.Instance.CheckUpdateOnStartup(null, false, true);
        }

        /// <summary>
        /// Any exception from stopping the native processes is swallowed, and the finally block
        /// makes the exit with code 0 happen in every case.
        /// </summary>
        public void Stop()
        {
            try
            {
                ApiClient.StopAllCppProcess();

            }
            catch (Exception)
            {
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        IServiceCollection serviceCollection;

        /// <summary>
        /// Registers ready-made instances as singletons and keeps the collection so RegisterService
        /// can add to it later.
        /// </summary>
        public void RegisterUIService(IServiceCollection serviceCollection)
        {
            this.serviceCollection = serviceCollection;
            ServiceCollectionServiceExtensions.AddSingleton<IHtmlToXamlConverter>(serviceCollection, new HtmlToXamlConverter());
            ServiceCollectionServiceExtensions.AddSingleton<ISkinManger>(serviceCollection, new SkinManger.SkinManger(_Logger));
            ServiceCollectionServiceExtensions.AddSingleton(serviceCollection, new DialogService() as IDialogService);
            ServiceCollectionServiceExtensions.AddSingleton<MovieMaker.Infrastructure.Entities.IDialogService>(serviceCollection, new WelteTra.DialogViews.DialogService());
            // A single instance is both registered and passed to LimitRuleDialogService, so both
            // paths share the same modal box object.
            IShowModalBox showModalBox = new ShowModalBoxImpl(_Logger);
            ServiceCollectionServiceExtensions.AddSingleton<IShowModalBox>(serviceCollection, showModalBox);
            var limitRuleDialogService = new LimitRuleDialogService(showModalBox);
            ServiceCollectionServiceExtensions.AddSingleton<ILimitRuleDialogService>(serviceCollection, limitRuleDialogService);
            // Invoke blocks the calling thread until this runs on the UI thread. Two separate
            // PluginController objects are created here: one is registered as IPluginController,
            // and the other is kept for ProjectWindow.
            Application.Current.Dispatcher.Invoke(() => {
                ServiceCollectionServiceExtensions.AddSingleton(serviceCollection, new PluginController(_Logger) as IPluginController);
                ServiceCollectionServiceExtensions.AddSingleton<IPreviewEditOperate>(serviceCollection, WelteTra.Modules.PlayerMainModel.DiagramCanvasManagement.Get_Instance as IPreviewEditOperate);
                _ProjectPluginController = new PluginController(_Logger);
            });
        }

        /// <summary>
        /// MainWindow is set to the splash before the update check, and the window is shown
        /// afterwards.
        /// </summary>
        public AppStartWindow ShowStartWindow()
        {
            _Logger.Log(MovieMaker.LogFactory.LogType.Info, "init load view");
            AppStartWindow appStartWindow = new AppStartWindow();
            Application.Current.MainWindow = appStartWindow;
            CheckUpdate();
            _Logger.Log(MovieMaker.LogFactory.LogType.Info, "run update complete.");
            appStartWindow.Show();
            return appStartWindow;
        }

        /// <summary>
        /// Errors while building or showing ShellView are logged, not rethrown, so AppStart still
        /// goes on to close the splash and open the projects.
        /// </summary>
        private void ShowMainWindow()
        {
            try
            {
                _MainWindow = new ShellView();
                Application.Current.MainWindow = _MainWindow;
                Application.Current.MainWindow.Show();
            }
            catch (Exception e)
            {
                LogException(e, _Logger);
            }
        }

        private void ShowProjects()
        {
            _AdvertView?.Close();
            ProjectWindow projectWindow = new ProjectWindow(_ProjectPluginController);
            // The modal call is not awaited, so this returns at once; if no IShowModalBox is
            // registered, nothing is shown.
            ApplicationServiceExtensions.GetService<IShowModalBox>(Application.Current)?.ShowModalBoxAsync(projectWindow);
        }

        /// <summary>
        /// With the default null logger, HandleException throws a NullReferenceException, and the
        /// message box below is shown instead. The same happens whenever the logger itself fails.
        /// </summary>
        public void LogException(Exception ex, ILog logger = null)
        {
            try
            {
                HandleException(ex, logger);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(
                    $"The program crashes unexpectedly, details:\n 1.Message:{ex.Message}\n 2.StackTrace:{ex.StackTrace}",
                    "Info",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// 应用程序的异常处理
        /// </summary>
        /// <param name="ex"></param>
        private void HandleException(Exception ex, ILog logger)
        {
            logger.Log(MovieMaker.LogFactory.LogType.Exception, ex.Message, ex);
        }

        /// <summary>
        /// The order matters: data loading may exit the process on a service error, the OpenGL
        /// check may exit on refusal, and the splash is awaited until its progress finishes. Only
        /// then does the main window replace it, and the project window opens last.
        /// </summary>
        public async Task AppStart()
        {
            var appLoadView = ShowStartWindow();
            await LoadData();
            await CheckOpenGlVersion();
            await appLoadView.Complated();
            ShowMainWindow();
            appLoadView.Close();
            ShowProjects();
        }

        private void CheckMessageChanged()
        {
            Messenger.Default.Send<Object>(null, MovieMaker.Models.Model.EnumType.MessageTokenType.MessageEvent);
        }

        public async Task LoadData()
        {
            // The work runs on a thread-pool thread so the splash keeps animating, which is why
            // the dialogs reached from ShowDialog marshal to the UI thread themselves.
            await Task.Run(() =>
            {
                ApiClient.InitSystemResource();
                var serviceResult = ApiClient.LoadingSystemData(RegisterUIService);
                ShowDialog(serviceResult);
            });
        }


        public async Task CheckOpenGlVersion()
        {
            await Task.Run(() =>
            {
                // When the version is supported, the method returns without showing any window.
                if (SystemService.CheckOpenGlVersion()) { return; }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    OpenGlCheckFailedWindowView openGlCheckFailedWindowView = new OpenGlCheckFailedWindowView();
                    bool? result = openGlCheckFailedWindowView.ShowDialog();
                    // A dialog result of false or null both count as refusal, and Stop ends the
                    // process.
                    if (result != true)
                    {
                        Stop();
                    }
                });
            });
        }

        /// <summary>
        /// A false result leads to ShowServiceError, which exits; only a true result goes on to the
        /// graphics hardware check.
        /// </summary>
        private void ShowDialog(bool serviceResult)
        {
            if (!serviceResult)
            {
                ShowServiceError();
                return;
            }
            ShowHardware();
        }


        ///<summary>
        ///服务启动超时错误提示
        ///</summary>
        private void ShowServiceError()
        {
            // The native processes are stopped first. The message is shown at Send priority, and
            // the finally block exits with code 1 whether or not the dialog succeeds. The outer
            // catch covers failures before dispatch, and it also exits with code 1.
            IDialogService dialogService;
            try
            {
                ApiClient.StopAllCppProcess();
                dialogService = ApplicationServiceExtensions.GetService<IDialogService>(Application.Current);
                Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            _Logger.Log(MovieMaker.LogFactory.LogType.Info, $"Start timeout, close the program");

                            dialogService.ShowMessageDialog(new DialogOptions()
                            {
                                DialogTitle = "Error",
                                Buttons = ButtonType.Ok,
                                DialogMessage = "SolreVio MovieMaker startup timeout."
                            });
                        }
                        catch (Exception ex)
                        {
                            _Logger.Log(MovieMaker.LogFactory.LogType.Warn, ex.StackTrace, ex);
                        }
                        finally
                        {
                            Environment.Exit(1);
                        }
                    }, DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                _Logger.Log(MovieMaker.LogFactory.LogType.Warn, ex.StackTrace, ex);
                Environment.Exit(1);
            }
        }

        private void ShowHardware()
        {
            IPCContainer communicationInfo = ApplicationServiceExtensions.GetService<IPCContainer>(Application.Current);
            ILog logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            IDialogService dialogService = ApplicationServiceExtensions.GetService<IDialogService>(Application.Current);
            // The check runs only when the hardware list exists and has at least one entry;
            // otherwise startup continues silently.
            if (communicationInfo.DecodeAccelInfo != null && communicationInfo.DecodeAccelInfo.HwList != null && communicationInfo.DecodeAccelInfo.HwList.Count > 0)
            {
                // true if any entry is disabled. For example, with two entries where one has
                // IsEnable false, the result is true and the warning is shown.
                bool exists = communicationInfo.DecodeAccelInfo.HwList.Exists(t => !t.IsEnable);

                logger.Log(MovieMaker.LogFactory.LogType.Debug, $"directx drive {(exists ? "not " : "")}avaiable.");

                if (exists)
                {
                    string msg = "Unsupported graphics card or driver. Please quit MovieMaker, update your graphics driver to the latest version, and relaunch." +
                        Environment.NewLine +
                        Environment.NewLine +
                        "If you choose to continue now you may experience poor performance or instability.";

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var dialogResult = dialogService.ShowMessageDialog(new DialogOptions()
                        {
                            DialogTitle = "Error",
                            Buttons = ButtonType.YesNo,
                            DialogMessage = msg
                        });

                        // A null or false result (No or closed) stops the native processes and
                        // exits with code 0; Yes lets startup continue.
                        if ((dialogResult == null || (bool)dialogResult == false))
                        {
                            ApiClient.StopAllCppProcess();
                            Environment.Exit(0);
                        }

                    });

                }

            }

        }


    }
}
