namespace MovieMaker.UICommon.Infrastructure
{
    /// <summary>
    /// A window shown through IShowModalBox that reports its own outcome once it has closed.
    /// </summary>
    public interface IModalWindow
    {
        bool? Result { get; }
    }
}
