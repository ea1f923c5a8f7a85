/*
 * Hosts the WPF application's startup and global error handling. The constructor enlarges the
 * thread pool, initializes the bridge environment and subscribes to three unhandled-exception
 * sources. Each handler logs through AppContextManager with the ILog service. A terminating domain
 * exception also writes a dump, compresses the log folder, uploads the crash file and stops the
 * app context. OnStartup then hands control to AppContextManager.AppStart.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WelteTra.AppStart;
using MovieMaker.Bll.Services;
using MovieMaker.Bridge;
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;
using MovieMaker.DependencyInjection;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

// ReSharper disable once CheckNamespace
namespace WelteTra
{
    /// <inheritdoc />
    ///  <summary>
    ///  App.xaml 的交互逻辑
    ///  </summary>
    public partial class App : Application
    {
        public App()
        {
            // 在App构造函数中调整Cpp底层线程池
            ThreadPool.GetMinThreads(out var workerThreads, out var iocp);
            // Only the worker minimum is doubled, e.g. 8 becomes 16, so bursts of work get threads
            // without the pool's gradual injection delay; the I/O completion minimum stays as
            // read.
            ThreadPool.SetMinThreads(workerThreads * 2, iocp);
            ApiClient.InitEnvironment();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException +=TaskScheduler_UnobservedTaskException;
        }

        private void CheckAdministrator()
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // When running as Administrator, the executable is started through explorer.exe and
            // this instance shuts down.
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                //如果是以管理员权限运行
                Process.Start("explorer.exe", Assembly.GetExecutingAssembly().Location);
                Current.Shutdown();
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking it observed keeps the exception from being rethrown; Flatten unwraps nested
            // AggregateExceptions, and returning true for each marks all of them handled.
            e.SetObserved();//提示为已观察，防止崩溃
            e.Exception.Flatten().Handle(ex =>
            {
                var log = this.GetService<ILog>();
                SingletonBase<AppContextManager>.Instance.LogException(ex,log);
                return true;
            });
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
           var log = this.GetService<ILog>();
           SingletonBase<AppContextManager>.Instance.LogException(e.Exception, log);
           // Marking it handled keeps the dispatcher running instead of ending the application.
           e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex)
            {
                var log = this.GetService<ILog>();
                var oper = this.GetService<IUserOperateData>();
                SingletonBase<AppContextManager>.Instance.LogException(ex, log);
                if (e.IsTerminating)
                {
                    try
                    {
                        // Dump failures are swallowed so compression and upload still run.
                        DumpUtil.RecordDump();
                    }
                    catch (Exception)
                    {
                    }

                    var dumpPackage = new DMPService(log, oper);
                    dumpPackage.Compress(PathUtils.LogPath);

                    //上传
                    oper.UploadCrashFile();

                    if (e.IsTerminating)
                    {
                        SingletonBase<AppContextManager>.Instance.Stop();
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override async void OnStartup(StartupEventArgs e)
        {
            var log = this.GetService<ILog>();
            log.Log(LogType.Info, "SolreVio MovieMaker App OnStartup");
            // Arguments are joined with no separator, so "-a" and "b" are logged as "-ab".
            if (e.Args?.Length > 0)
            {
                log.Log(LogType.Info, $"command params : [{string.Join("", e.Args)}]");
            }
            base.OnStartup(e);
            ShutdownMode =ShutdownMode.OnMainWindowClose;

            await SingletonBase<AppContextManager>.Instance.AppStart();
        }
    }
}
