// Stand-in for starting and stopping the native engine processes (the program's separate video engine
// servers on 127.0.0.1). Here each "process" is an in-process EngineProcess.
using MovieMaker.Bll.CoreServices;
using MovieMaker.Common.Configs;
using MovieMaker.Communication.ITF;

namespace MovieMaker.Communication
{
    public static class EngineHost
    {
        private static readonly EngineContainer _Container = new EngineContainer();

        public static IPCContainer Container
        {
            get { return _Container; }
        }

        /// <summary>
        /// Starts the main and the preview engine and connects DefaultContext and PreviewContext to
        /// them. The engines report their hardware decoders: the stand-in decodes nothing, so none.
        /// </summary>
        public static bool Start()
        {
            bool started = MovieMakerClient.DefaultContext.OpenNew(EngineSettings.Host, EngineSettings.MediaPort)
                && MovieMakerClient.PreviewContext.OpenNew(EngineSettings.Host, EngineSettings.PreviewPort);
            _Container.DecodeAccelInfo = new HwaccelAbility();
            return started;
        }

        /// <summary>Starts the template editor's engine and connects TemplateContext to it, on the port the editor opens.</summary>
        public static bool StartTemplate()
        {
            return MovieMakerClient.TemplateContext.OpenNew(EngineSettings.Host, 9102);
        }

        /// <summary>Stops every engine; nothing happens when none runs.</summary>
        public static void StopAll()
        {
            MovieMakerClient.DefaultContext.Close();
            MovieMakerClient.PreviewContext.Close();
            MovieMakerClient.TemplateContext.Close();
            MovieMakerClient.ExportContext.Close();
        }

        /// <summary>Starts an engine listening on that port of this machine; another host cannot be reached.</summary>
        internal static EngineProcess Launch(string host, int port)
        {
            if (host != EngineSettings.Host && host != "127.0.0.1" && host != "localhost")
            {
                return null;
            }
            return new EngineProcess(port);
        }

        private class EngineContainer : IPCContainer
        {
            public HwaccelAbility DecodeAccelInfo { get; set; }

            public bool ExistServer(EPort port)
            {
                switch (port)
                {
                    case EPort.Media:
                        return !MovieMakerClient.DefaultContext.IsClosed;
                    case EPort.Preview:
                        return !MovieMakerClient.PreviewContext.IsClosed;
                    case EPort.Export:
                        return !MovieMakerClient.ExportContext.IsClosed;
                    default:
                        return !MovieMakerClient.TemplateContext.IsClosed;
                }
            }
        }
    }
}
