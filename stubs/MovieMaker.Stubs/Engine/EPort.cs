// Stand-in: the engine servers the program runs, one per port of their local IPC.
namespace MovieMaker.Communication
{
    public enum EPort
    {
        /// <summary>The main editor's engine (DefaultContext).</summary>
        Media,
        /// <summary>The material preview engine (PreviewContext).</summary>
        Preview,
        /// <summary>The export engine, opened per export (ExportContext).</summary>
        Export
    }
}
