// Stand-in: the IPC client contract of the native engine (one connection to one engine process).
namespace MovieMaker.Bll.CoreServices
{
    public interface IMovieMakerClient
    {
        /// <summary>Timeline and project commands.</summary>
        bool SendCommand(string json);

        /// <summary>Player and export commands.</summary>
        bool PlayControl(string json);

        /// <summary>SAVE_XMLFILE: the path of the MLT XML the engine wrote, null on failure.</summary>
        string GetMeltXmlPath(string json);

        bool IsClosed { get; }
    }
}
