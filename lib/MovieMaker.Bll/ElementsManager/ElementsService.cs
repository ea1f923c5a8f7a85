using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using MovieMaker.Common.Utls;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ResourceUpdateModels;
using Newtonsoft.Json;

namespace MovieMaker.ElementsManager
{
    public enum ResourceTypes
    {
        Effect,
        Music,
        PanAndZoom,
        Template
    }

    /// <summary>
    /// The downloadable elements (effects, music, pan-and-zoom, templates) by category. Their
    /// configuration is the one last fetched from the resource server (when the task starts), kept
    /// in the element cache (ElementsDirectory\ElementsConfig.json). Until it is read the modules
    /// use the bundled Configs\Templates folders; a module that asked for elements before then is
    /// sent them once they are there.
    /// </summary>
    public static class ElementsService
    {
        public class ResourceConfig
        {
            public List<ClientCategoryFile> Categories { get; set; } = new List<ClientCategoryFile>();
            public List<ElementFile> Elements { get; set; } = new List<ElementFile>();
        }

        private static readonly object _Lock = new object();
        private static readonly object _Recipient = new object();
        private static readonly HashSet<ResourceTypes> _Pending = new HashSet<ResourceTypes>();
        private static Dictionary<ResourceTypes, ResourceConfig> _Config;
        private static bool _Started;

        public static string ConfigPath
        {
            get { return Path.Combine(PathUtils.CachePath, "ElementsDirectory", "ElementsConfig.json"); }
        }

        public static bool IsNewConfigPrepared
        {
            get
            {
                lock (_Lock)
                {
                    return _Config != null;
                }
            }
        }

        /// <summary>The categories of one resource kind. Throws while the config is not prepared.</summary>
        public static List<ClientCategoryFile> GetElementsByRscType(ResourceTypes type)
        {
            return GetConfig(type).Categories.ToList();
        }

        /// <summary>The elements of the given categories.</summary>
        public static List<ElementFile> GetElements(ResourceTypes type, IEnumerable<ClientCategoryFile> categories)
        {
            var ids = new HashSet<string>(categories.Select(c => c.Id));
            return GetConfig(type).Elements.Where(e => ids.Contains(e.ParentId)).ToList();
        }

        internal static void StartResourceTask()
        {
            lock (_Lock)
            {
                if (_Started)
                {
                    return;
                }
                _Started = true;
            }
            Messenger.Default.Register<ResourceTypes>(_Recipient, MessageTokenType.ReloadElements, Request);
            Messenger.Default.Register<ResourceTypes>(_Recipient, MessageTokenType.PageRscLoaded, Request);
            Messenger.Default.Register<ResourceTypes>(_Recipient, MessageTokenType.RscFilesCheckStart, Request);
            Task.Run(() => LoadConfig());
        }

        private static ResourceConfig GetConfig(ResourceTypes type)
        {
            lock (_Lock)
            {
                if (_Config == null)
                {
                    throw new InvalidOperationException("the element configuration is not prepared");
                }
                ResourceConfig config;
                return _Config.TryGetValue(type, out config) ? config : new ResourceConfig();
            }
        }

        private static void Request(ResourceTypes type)
        {
            lock (_Lock)
            {
                if (_Config == null)
                {
                    _Pending.Add(type);
                }
            }
        }

        /// <summary>
        /// Takes the configuration the resource server publishes into the element cache (without
        /// an answer the one cached last is used), then marks where each element's package is
        /// stored and which elements the cache already holds.
        /// </summary>
        private static void LoadConfig()
        {
            string published = ResourceServer.GetElementsConfig();
            if (published != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
                File.WriteAllText(ConfigPath, published);
            }
            if (!File.Exists(ConfigPath))
            {
                return;
            }
            var config = JsonConvert.DeserializeObject<Dictionary<ResourceTypes, ResourceConfig>>(File.ReadAllText(ConfigPath));
            foreach (var element in (config ?? new Dictionary<ResourceTypes, ResourceConfig>()).Values.SelectMany(c => c.Elements))
            {
                element.ElemStorePath = Path.Combine(PathUtils.DownLoadPath, "Elements", element.Id + ".zip");
                element.IsDownloaded = Directory.Exists(Path.Combine(PathUtils.CachePath, "ElementsDirectory", element.RelativePath));
            }
            List<ResourceTypes> pending;
            lock (_Lock)
            {
                _Config = config ?? new Dictionary<ResourceTypes, ResourceConfig>();
                pending = _Pending.ToList();
                _Pending.Clear();
            }
            foreach (var type in pending)
            {
                SendElements(type);
            }
        }

        /// <summary>Tells the module of this kind which elements it can now offer.</summary>
        private static void SendElements(ResourceTypes type)
        {
            var elements = GetConfig(type).Elements.Cast<ClientElementFile>().ToList();
            switch (type)
            {
                case ResourceTypes.Effect:
                    Messenger.Default.Send(elements, MessageTokenType.ReloadElems);
                    break;
                case ResourceTypes.PanAndZoom:
                    Messenger.Default.Send(elements, MessageTokenType.PageRscUpdated);
                    break;
                case ResourceTypes.Template:
                    Messenger.Default.Send(elements, MessageTokenType.RscTplCheckEnd);
                    break;
            }
        }
    }
}
