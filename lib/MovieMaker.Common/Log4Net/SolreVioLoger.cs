using System;
using System.IO;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;

namespace MovieMaker.Common.Log4Net
{
    /// <summary>
    /// The process log: a daily log4net file under PathUtils.LogPath. Safe from any thread and
    /// never throws. It also serves as the application's LogFactory ILog.
    /// </summary>
    public class SolreVioLoger : SingletonBase<SolreVioLoger>, MovieMaker.LogFactory.ITF.ILog
    {
        /// <summary>
        /// A repository of its own keeps other log4net configuration in the process apart. A second
        /// CreateRepository with this name throws, which leaves logging off.
        /// </summary>
        private const string RepositoryName = "WelteTra";
        private readonly log4net.ILog m_log;

        private SolreVioLoger()
        {
            try
            {
                ILoggerRepository repository = LogManager.CreateRepository(RepositoryName);
                var layout = new PatternLayout("%date [%thread] %-5level %message%newline");
                layout.ActivateOptions();
                // With StaticLogFileName false, the name is "log_" plus the day formatted yyyyMMdd
                // plus ".log", and a new file starts each day. MinimalLock opens the file only for
                // each write, so other processes can write the same file.
                var appender = new RollingFileAppender
                {
                    File = Path.Combine(PathUtils.LogPath, "log_"),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Date,
                    DatePattern = "yyyyMMdd'.log'",
                    StaticLogFileName = false,
                    Encoding = Encoding.UTF8,
                    LockingModel = new FileAppender.MinimalLock(),
                    Layout = layout
                };
                // ActivateOptions must run after all properties are set and before the appender is
                // configured.
                appender.ActivateOptions();
                BasicConfigurator.Configure(repository, appender);
                m_log = LogManager.GetLogger(RepositoryName, "App");
            }
            catch (Exception)
            {
                // Any setup failure leaves m_log null, and Log then returns without writing.
                m_log = null;
            }
        }

        public void Log(LogType type, string message, Exception ex = null)
        {
            try
            {
                if (m_log == null)
                {
                    return;
                }
                // All goes to Debug and Normal goes to Info. Every other unlisted type, Error and
                // Exception included, is written as Error.
                switch (type)
                {
                    case LogType.All:
                    case LogType.Debug:
                        m_log.Debug(message, ex);
                        break;
                    case LogType.Info:
                    case LogType.Normal:
                        m_log.Info(message, ex);
                        break;
                    case LogType.Warn:
                        m_log.Warn(message, ex);
                        break;
                    case LogType.Fatal:
                        m_log.Fatal(message, ex);
                        break;
                    default:
                        m_log.Error(message, ex);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Explicit implementation, reachable only through the interface. FATAL maps to Fatal, and
        /// Exception ends up written at Error level.
        /// </summary>
        void MovieMaker.LogFactory.ITF.ILog.Log(MovieMaker.LogFactory.LogType type, string message, Exception ex)
        {
            switch (type)
            {
                case MovieMaker.LogFactory.LogType.Debug:
                    Log(LogType.Debug, message, ex);
                    break;
                case MovieMaker.LogFactory.LogType.Info:
                    Log(LogType.Info, message, ex);
                    break;
                case MovieMaker.LogFactory.LogType.Warn:
                    Log(LogType.Warn, message, ex);
                    break;
                case MovieMaker.LogFactory.LogType.FATAL:
                    Log(LogType.Fatal, message, ex);
                    break;
                case MovieMaker.LogFactory.LogType.Exception:
                    Log(LogType.Exception, message, ex);
                    break;
                default:
                    Log(LogType.Error, message, ex);
                    break;
            }
        }
    }
}
