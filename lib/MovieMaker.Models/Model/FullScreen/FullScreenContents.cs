namespace MovieMaker.Models.Model.FullScreen
{
    /// <summary>
    /// Switches the engine's player window into or out of full screen, at a size and frame.
    /// </summary>
    public class FullScreenInstruction
    {
        public bool FullScreen { get; set; }

        public string Profile { get; set; }

        public int WindowID { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Position { get; set; }
    }

    /// <summary>
    /// Size of the full-screen player area.
    /// </summary>
    public class FullScreenBound
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}
