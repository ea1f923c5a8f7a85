namespace MovieMaker.Common.Log4Net
{
    /// <summary>Commands recorded by the user-operation log. IMPORT is an alias of Import.</summary>
    public enum OperateCommand
    {
        Import,
        IMPORT = Import,
        EXPORT
    }

    /// <summary>Kinds of item the user-operation log records.</summary>
    public enum UserOperateLogType
    {
        Template
    }
}
