// Stand-in: the IPC client contract of the native engine (one connection to one engine process).
namespace MovieMaker.Bll.CoreServices
{
    public interface IMovieMakerClient
    {
        /// <summary>Timeline and project commands.</summary>
        bool SendCommand(string json);

        /// <summary>Player and export commands.</summary>
        bool PlayControl(string json);

        /// <summary>Creates the engine's player or export service (OPEN_MOVIE, createPreviewService).</summary>
        bool CreateService(string json);

        /// <summary>Starts a new engine on that port and connects to it.</summary>
        bool OpenNew(string host, int port);

        void Close();

        /// <summary>EXPORT_TOTALPOS / EXPORT_CURRENTPOS.</summary>
        int GetFramePos(string json);

        bool VerifyExportCompleted(string json);

        /// <summary>SAVE_XMLFILE: the path of the MLT XML the engine wrote, null on failure.</summary>
        string GetMeltXmlPath(string json);

        bool IsClosed { get; }
    }
}
