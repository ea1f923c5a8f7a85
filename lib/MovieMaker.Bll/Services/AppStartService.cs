using System;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Common.Log4Net;
using MovieMaker.Communication;
using MovieMaker.Communication.ITF;
using MovieMaker.Config;
using MovieMaker.DependencyInjection;
using MovieMaker.GAService.ITF;
using MovieMaker.GuideService.Interfaces;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// Start and stop of the program's back end: the log first, then the engine processes and
    /// the core services the screens resolve.
    /// </summary>
    internal static class AppStartService
    {
        /// <summary>
        /// Registers what the app needs before anything else runs: the log and the operation
        /// record (the crash handler uses both).
        /// </summary>
        public static void InitRunEnvironment()
        {
            var services = ServiceCollection.Current;
            services.AddSingleton<ILog>(SolreVioLoger.Instance);
            services.AddSingleton<IUserOperateData>(UserOperateDataService.Instance);
        }

        /// <summary>
        /// Starts the engines; false when they do not come up. Then registers the core services,
        /// lets the caller add its own, and answers true.
        /// </summary>
        public static bool LoadingData(Action<IServiceCollection> registerServices)
        {
            if (!EngineHost.Start())
            {
                SolreVioLoger.Instance.Log(LogType.Error, "engine processes did not start");
                return false;
            }
            var services = ServiceCollection.Current;
            services.AddSingleton<ILog>(SolreVioLoger.Instance);
            services.AddSingleton<IUserOperateData>(UserOperateDataService.Instance);
            services.AddSingleton<IProjectManager>(ProjectManagerImpl.Instance);
            services.AddSingleton<IPCContainer>(EngineHost.Container);
            services.AddSingleton<IFileOpration>(new FileOpration());
            services.AddSingleton<IAdMessageService>(new AdMessageService());
            services.AddSingleton<IUserConfig>(UserConfig.Instance);
            services.AddSingleton<IGuideService>(new GuideService.GuideService());
            services.AddSingleton<IRecentProject>(new RecentProjectService());
            services.AddSingleton<IGAService>(new GAService.GAService());
            registerServices?.Invoke(services);
            return true;
        }

        public static void StopAllCppProcess()
        {
            EngineHost.StopAll();
        }

        /// <summary>Pauses the main editor's player.</summary>
        public static void PauseMainPreview()
        {
            MovieMakerClient.DefaultContext.PlayControl(CommandBuilder.BuildCommand(MovieCommand.pause));
        }
    }
}
