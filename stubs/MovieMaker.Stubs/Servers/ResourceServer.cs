// Stand-in for the resource server of the online elements (effects, music, pan-and-zoom and
// templates). It reads a local folder (app setting ResourceFolder, default
// <install dir>\ResourceServer) holding ElementsConfig.json, the element configuration the server
// publishes, and the element packages (zip archives) it names. Each element's DownloadUrl there is
// the package's path relative to the folder; the stand-in answers with the package's file address,
// so a download copies it from the folder. An empty folder publishes nothing. Nothing goes over
// the network.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MovieMaker.ElementsManager
{
    public static class ResourceServer
    {
        public const string ConfigFileName = "ElementsConfig.json";

        private static string Folder
        {
            get { return ConfigurationManager.AppSettings["ResourceFolder"] ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResourceServer"); }
        }

        /// <summary>
        /// The element configuration (JSON: for each resource kind, Effect, Music, PanAndZoom or
        /// Template, its Categories and Elements) with the packages' addresses; null when the
        /// folder publishes none.
        /// </summary>
        public static string GetElementsConfig()
        {
            string folder = Path.GetFullPath(Folder);
            string file = Path.Combine(folder, ConfigFileName);
            if (!File.Exists(file))
            {
                return null;
            }
            JObject config = JObject.Parse(File.ReadAllText(file));
            var elements = config.Properties()
                .Select(kind => kind.Value["Elements"] as JArray)
                .Where(list => list != null)
                .SelectMany(list => list.OfType<JObject>());
            foreach (JObject element in elements)
            {
                string package = (string)element["DownloadUrl"];
                if (!string.IsNullOrEmpty(package))
                {
                    element["DownloadUrl"] = new Uri(Path.Combine(folder, package)).AbsoluteUri;
                }
            }
            return config.ToString();
        }
    }
}
