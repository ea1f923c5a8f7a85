/*
 * Keeps one process-wide settings object, loaded from UserConfig.json in the cache folder the
 * first time the type is used, and writes the whole object back each time GuideShown is set. Only
 * the private field is serialized, so the file holds just the GuideShown key.
 */
using System.IO;
using MovieMaker.Common.Utls;
using MovieMaker.Config;
using Newtonsoft.Json;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// The user's own settings, kept as JSON in the cache folder.
    /// </summary>
    internal class UserConfig : IUserConfig
    {
        /// <summary>
        /// Must stay above Instance, because static initializers run in text order and the lock has
        /// to exist before Load builds the instance.
        /// </summary>
        private static readonly object _Lock = new object();

        public static readonly UserConfig Instance = Load();

        [JsonProperty("GuideShown")]
        private bool _GuideShown;

        /// <summary>The first-run guide has been shown.</summary>
        [JsonIgnore]
        public bool GuideShown
        {
            get { return _GuideShown; }
            set
            {
                lock (_Lock)
                {
                    _GuideShown = value;
                    // The file is written under the lock, so two setters cannot interleave their
                    // writes.
                    File.WriteAllText(StorePath, JsonConvert.SerializeObject(this));
                }
            }
        }

        private static string StorePath
        {
            get { return Path.Combine(PathUtils.CachePath, "UserConfig.json"); }
        }

        private static UserConfig Load()
        {
            // A file holding only null deserializes to null, which falls back to a fresh object
            // with GuideShown false.
            return File.Exists(StorePath)
                ? JsonConvert.DeserializeObject<UserConfig>(File.ReadAllText(StorePath)) ?? new UserConfig()
                : new UserConfig();
        }
    }
}
