using System.Drawing;

namespace MovieMaker.StoryTimeline.TimeLine.Utils
{
    /// <summary>
    /// One shared aspect-ratio calculation for the player and the overlays drawn on it.
    /// </summary>
    public static class WindowCalculation
    {
        /// <summary>
        /// The picture base the player and the text overlay work against (profile atsc_450p_25).
        /// </summary>
        private const int BaseWidth = 800;
        private const int BaseHeight = 450;

        /// <summary>
        /// The largest area of the 16:9 picture that fits in the host, centred in it. For example a
        /// 1000 x 450 host gives 800 x 450 at x 100; a 800 x 600 host gives 800 x 450 at y 75.
        /// </summary>
        public static Rectangle GetControlBounds(Rectangle hostBounds)
        {
            int width = hostBounds.Width;
            int height = hostBounds.Height;
            if ((long)width * BaseHeight > (long)height * BaseWidth)
            {
                width = (int)((long)height * BaseWidth / BaseHeight);
            }
            else
            {
                height = (int)((long)width * BaseHeight / BaseWidth);
            }
            int x = hostBounds.X + (hostBounds.Width - width) / 2;
            int y = hostBounds.Y + (hostBounds.Height - height) / 2;
            return new Rectangle(x, y, width, height);
        }
    }
}
