namespace MovieMaker.LogFactory
{
    /// <summary>Levels of the application log (ILog).</summary>
    public enum LogType
    {
        Debug,
        Info,
        Warn,
        Error,
        ERROR = Error,
        FATAL,
        Exception
    }
}
