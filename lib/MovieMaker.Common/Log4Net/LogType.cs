namespace MovieMaker.Common.Log4Net
{
    /// <summary>Levels of SolreVioLoger. The upper-case names are aliases.</summary>
    public enum LogType
    {
        All,
        Debug,
        DEBUG = Debug,
        Info,
        Normal,
        Warn,
        Error,
        ERROR = Error,
        Exception,
        Fatal
    }
}
