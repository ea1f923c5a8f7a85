namespace MovieMaker.ViewModels
{
    /// <summary>
    /// Messenger token of the pan-and-zoom panel: the view model sends the pressed presets
    /// (List&lt;MaterialModel&gt;) and the view starts the drag with them.
    /// </summary>
    public enum PanAndZoomMsgTokenType
    {
        PanAndZoom_Token_MouseMove
    }
}
