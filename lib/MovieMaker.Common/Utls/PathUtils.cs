using System;
using System.Configuration;
using System.IO;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// The program's folders. AppPath is the install folder (shipped Configs, images); every other
    /// folder lies under the user's application-data folder and is created when first asked for.
    /// </summary>
    public static class PathUtils
    {
        private const string ProductFolder = "WelteTra";

        private static string DataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductFolder); }
        }

        private static string Ensure(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Install folder.</summary>
        public static string AppPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>Help videos shipped with the program (&lt;HelpVideoEnum&gt;.webm).</summary>
        public static string HelpVideoAppPath
        {
            get { return Path.Combine(AppPath, "HelpVideo"); }
        }

        /// <summary>
        /// User cache root. It ends with a separator, because callers append relative paths to it
        /// with +; UserImgs is created with it, since callers save images there directly.
        /// </summary>
        public static string CachePath
        {
            get
            {
                string path = Ensure(Path.Combine(DataPath, "Cache"));
                Ensure(Path.Combine(path, "UserImgs"));
                return path + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>Writable configs: TplMaterial\&lt;tplId&gt;\*.webm.</summary>
        public static string ConfigAppPath
        {
            get { return Ensure(Path.Combine(DataPath, "Configs")); }
        }

        /// <summary>Downloaded template materials, one folder per element title.</summary>
        public static string TplMaterialCachPath
        {
            get { return Ensure(Path.Combine(ConfigAppPath, "TplMaterial")); }
        }

        /// <summary>Temporary caption and template HTML files.</summary>
        public static string TempFilesCachPath
        {
            get { return Ensure(Path.Combine(DataPath, "Cache", "TempFiles")); }
        }

        /// <summary>Per-project folders &lt;projectId&gt;\ of the recent projects.</summary>
        public static string RecentProjectsCachePath
        {
            get { return Ensure(Path.Combine(DataPath, "Cache", "RecentProjects")); }
        }

        /// <summary>Resource cache (BaseVideo\preview*.webm).</summary>
        public static string ResCachePath
        {
            get { return Ensure(Path.Combine(DataPath, "Cache", "Resources")); }
        }

        public static string ThumbCachePath
        {
            get { return Ensure(Path.Combine(DataPath, "Cache", "Thumbs")); }
        }

        public static string LogPath
        {
            get { return Ensure(Path.Combine(DataPath, "Logs")); }
        }

        public static string BackupPath
        {
            get { return Ensure(Path.Combine(DataPath, "Cache", "Backup")); }
        }

        /// <summary>Downloaded update installers.</summary>
        public static string DownLoadPath
        {
            get { return Ensure(Path.Combine(DataPath, "Download")); }
        }

        /// <summary>
        /// True when the app setting IsCollectCmds is "1": user operations are then collected as a
        /// command list, reset with each new project.
        /// </summary>
        public static bool IsCollectCmds
        {
            get { return ConfigurationManager.AppSettings["IsCollectCmds"] == "1"; }
        }
    }
}
