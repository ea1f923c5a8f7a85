using System.Windows.Controls;
using System.Windows.Data;

namespace WelteTra.Primitives.Controls
{
    /// <summary>
    /// A RichTextBox whose caret is drawn in the text colour, so it stays visible on a transparent
    /// box over the video (the default caret follows the background and disappears there).
    /// </summary>
    public class CaretRichTextBox : RichTextBox
    {
        public CaretRichTextBox()
        {
            SetBinding(CaretBrushProperty, new Binding("Foreground") { Source = this });
        }
    }
}
