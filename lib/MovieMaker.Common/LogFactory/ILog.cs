using System;

namespace MovieMaker.LogFactory.ITF
{
    /// <summary>The application log. Implementations never throw.</summary>
    public interface ILog
    {
        void Log(LogType type, string message, Exception ex = null);

        /// <summary>The same log, for callers that name the Log4Net levels.</summary>
        void Log(MovieMaker.Common.Log4Net.LogType type, string message, Exception ex = null);
    }
}
