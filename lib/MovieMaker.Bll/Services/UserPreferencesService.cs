/*
 * Stores the single ShowAD flag in UserPreferences.json and keeps nothing in memory. Every get
 * reads and parses the file again, and every set reads it, changes the flag and rewrites it, all
 * under one lock.
 */
using System.IO;
using MovieMaker.Common.Utls;
using Newtonsoft.Json;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// User preferences that persist across runs, kept as JSON in the cache folder.
    /// </summary>
    public static class UserPreferencesService
    {
        private static readonly object _Lock = new object();

        private class Preferences
        {
            /// <summary>
            /// This stays true when the file is missing, reads as null or lacks the key, so ads
            /// show until they are turned off.
            /// </summary>
            public bool ShowAD { get; set; } = true;
        }

        private static string StorePath
        {
            get { return Path.Combine(PathUtils.CachePath, "UserPreferences.json"); }
        }

        public static bool ShowAD
        {
            get
            {
                lock (_Lock)
                {
                    return Read().ShowAD;
                }
            }
            set
            {
                lock (_Lock)
                {
                    // Reading before writing keeps any other keys the file may hold in step with
                    // the class.
                    var preferences = Read();
                    preferences.ShowAD = value;
                    // The cache folder may not exist before the first save, and CreateDirectory
                    // does nothing when it already does.
                    Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
                    File.WriteAllText(StorePath, JsonConvert.SerializeObject(preferences));
                }
            }
        }

        private static Preferences Read()
        {
            return File.Exists(StorePath)
                ? JsonConvert.DeserializeObject<Preferences>(File.ReadAllText(StorePath)) ?? new Preferences()
                : new Preferences();
        }
    }
}
