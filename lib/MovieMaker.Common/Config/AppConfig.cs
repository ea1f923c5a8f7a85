namespace MovieMaker.Config.Model
{
    /// <summary>Application settings read through CachedConfigContext.</summary>
    public class AppConfig
    {
        /// <summary>Help page for updating the graphics driver (OpenGL check).</summary>
        public string OpenGlUpdateHelpUri { get; set; }
    }
}
