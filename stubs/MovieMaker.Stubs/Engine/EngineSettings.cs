// Stand-in: the launch settings of the native engine processes (address and ports of their local IPC).
using System.Configuration;

namespace MovieMaker.Communication
{
    /// <summary>
    /// App settings that point the engine clients at this machine:
    /// EngineHost (default 127.0.0.1), EngineMediaPort (9090), EnginePreviewPort (9091).
    /// </summary>
    internal static class EngineSettings
    {
        public static string Host
        {
            get { return ConfigurationManager.AppSettings["EngineHost"] ?? "127.0.0.1"; }
        }

        public static int MediaPort
        {
            get { return Port("EngineMediaPort", 9090); }
        }

        public static int PreviewPort
        {
            get { return Port("EnginePreviewPort", 9091); }
        }

        private static int Port(string key, int defaultPort)
        {
            int port;
            return int.TryParse(ConfigurationManager.AppSettings[key], out port) ? port : defaultPort;
        }
    }
}
