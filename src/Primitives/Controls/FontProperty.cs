namespace WelteTra.Primitives.Controls
{
    /// <summary>
    /// The text properties a caption item reads and writes on its selection.
    /// </summary>
    public enum FontProperty
    {
        FontFamily,
        FontSize,
        FontLineSpacing,
        FontIsBold,
        FontIsItalic,
        FontAlignment,
        Foreground,
        Background
    }
}
