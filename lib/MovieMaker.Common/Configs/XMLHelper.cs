using System.IO;
using System.Xml.Serialization;
using MovieMaker.Common.Utls;

namespace MovieMaker.Common.Configs
{
    public static class XMLHelper
    {
        /// <summary>
        /// A fresh copy of the export configuration shipped in Configs\ExportConfig.xml; callers
        /// add the hardware encoders to it.
        /// </summary>
        public static ExportConfig GetExportConfig()
        {
            using (var stream = File.OpenRead(Path.Combine(PathUtils.AppPath, "Configs", "ExportConfig.xml")))
            {
                return (ExportConfig)new XmlSerializer(typeof(ExportConfig)).Deserialize(stream);
            }
        }
    }
}
