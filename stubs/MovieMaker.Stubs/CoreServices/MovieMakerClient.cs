// Stand-in for the IPC clients of the native engine processes: each context is a connection to one
// engine (here an in-process EngineProcess). A closed connection answers false to every command.
using MovieMaker.Communication;

namespace MovieMaker.Bll.CoreServices
{
    public class MovieMakerClient : IMovieMakerClient
    {
        private readonly object _Lock = new object();
        private EngineProcess _Engine;

        /// <summary>The main editor's engine, connected at startup.</summary>
        public static MovieMakerClient DefaultContext { get; } = new MovieMakerClient();

        /// <summary>The material preview engine, connected at startup.</summary>
        public static MovieMakerClient PreviewContext { get; } = new MovieMakerClient();

        /// <summary>The template editor's engine, opened with the editor.</summary>
        public static MovieMakerClient TemplateContext { get; } = new MovieMakerClient();

        /// <summary>The export engine, opened for each export.</summary>
        public static MovieMakerClient ExportContext { get; } = new MovieMakerClient();

        public bool IsClosed
        {
            get { return Engine == null; }
        }

        internal EngineProcess Engine
        {
            get
            {
                lock (_Lock)
                {
                    return _Engine;
                }
            }
        }

        /// <summary>Starts a new engine on that port and connects to it.</summary>
        public bool OpenNew(string host, int port)
        {
            var engine = EngineHost.Launch(host, port);
            lock (_Lock)
            {
                _Engine = engine;
            }
            return engine != null;
        }

        public void Close()
        {
            lock (_Lock)
            {
                _Engine = null;
            }
        }

        public bool SendCommand(string json)
        {
            var engine = Engine;
            return engine != null && engine.Execute(json);
        }

        public bool PlayControl(string json)
        {
            var engine = Engine;
            return engine != null && engine.Execute(json);
        }

        /// <summary>Creates the engine's player or export service (OPEN_MOVIE, createPreviewService).</summary>
        public bool CreateService(string json)
        {
            var engine = Engine;
            return engine != null && engine.Execute(json);
        }

        /// <summary>EXPORT_TOTALPOS / EXPORT_CURRENTPOS.</summary>
        public int GetFramePos(string json)
        {
            var engine = Engine;
            return engine == null ? -1 : engine.GetFramePos(json);
        }

        public bool VerifyExportCompleted(string json)
        {
            var engine = Engine;
            return engine != null && engine.VerifyExportCompleted();
        }

        public string GetMeltXmlPath(string json)
        {
            var engine = Engine;
            return engine == null ? null : engine.SaveXmlFile();
        }
    }
}
