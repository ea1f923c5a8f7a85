namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// Opens the engine's player or export service on a window, with a profile and a cache folder.
    /// </summary>
    public class OpenMovieContent
    {
        public string Profile { get; set; }

        public int WindowID { get; set; }

        public string CachePath { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>
    /// Reloads the timeline into the player at a size and frame, playing or paused.
    /// </summary>
    public class RePlayContent
    {
        public bool AutoPlay { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public int Position { get; set; }
    }

    /// <summary>
    /// New size of the player window.
    /// </summary>
    public class ResizeWin
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>
    /// The engine project file to load or save.
    /// </summary>
    public class ProjectContent
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// The folder the engine writes its log to.
    /// </summary>
    public class LOGDirectoryContent
    {
        public string LogPath { get; set; }
    }

    /// <summary>
    /// Replaces the background media of a 3D scene (ID) with the media at MediaPath.
    /// </summary>
    public class Update3DBGContent
    {
        public Update3DBGContent(string id, string mediaPath)
        {
            ID = id;
            MediaPath = mediaPath;
        }

        public string ID { get; set; }

        public string MediaPath { get; set; }
    }
}
