using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Bll.Interfaces;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using Newtonsoft.Json;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// Keeps "My Album" as a JSON file in the cache folder. Media whose source file is gone are
    /// left out when the album is loaded.
    /// </summary>
    public class MediaService : IMediaService
    {
        private static readonly object _Lock = new object();

        private static string StorePath
        {
            get { return Path.Combine(PathUtils.CachePath, "MyAlbum.json"); }
        }

        /// <summary>Null when nothing was saved yet.</summary>
        public List<MaterialModel> LoadData()
        {
            lock (_Lock)
            {
                if (!File.Exists(StorePath))
                {
                    return null;
                }
                var materials = JsonConvert.DeserializeObject<List<MaterialModel>>(File.ReadAllText(StorePath));
                return materials?.Where(m => File.Exists(m.SourceFileAddress)).ToList();
            }
        }

        public void SaveData(List<MaterialModel> materials)
        {
            lock (_Lock)
            {
                File.WriteAllText(StorePath, JsonConvert.SerializeObject(materials, ProjectManagerImpl.JsonSettings));
            }
        }

        public void Clear()
        {
            lock (_Lock)
            {
                if (File.Exists(StorePath))
                {
                    File.Delete(StorePath);
                }
            }
        }
    }
}
