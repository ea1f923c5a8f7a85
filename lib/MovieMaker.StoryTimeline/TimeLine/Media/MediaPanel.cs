using System.Windows.Controls;
using System.Windows.Media;

namespace MovieMaker.StoryTimeline.TimeLine.Media
{
    /// <summary>
    /// The media-track panel of the timeline. Clips are placed on it by position; a drop point
    /// taken relative to it tells the timeline where new clips go.
    /// </summary>
    public class MediaPanel : Canvas
    {
        public MediaPanel()
        {
            // A transparent background makes the empty track area hit-testable, so drops land here.
            Background = Brushes.Transparent;
            AllowDrop = true;
        }
    }
}
