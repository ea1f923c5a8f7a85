namespace MovieMaker.PropertyEditModule
{
    /// <summary>
    /// The service that manages the edit canvas laid over the preview (the program's
    /// DiagramCanvasManagement), registered with the UI services at start.
    /// </summary>
    public interface IPreviewEditOperate
    {
    }
}
