using System.Windows.Controls;

namespace MovieMaker.Controls
{
    /// <summary>
    /// The overlay a window hosts for the first-run guide; the guide service shows or hides it
    /// and fills its content.
    /// </summary>
    public class GuideControl : ContentControl
    {
    }
}
