using System.Collections.Generic;

namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// The media file types the program accepts and the file-open dialog.
    /// </summary>
    public interface IFileOpration
    {
        /// <summary>
        /// Lower-case extensions with the dot, e.g. ".mp4".
        /// </summary>
        HashSet<string> VideoTypeList { get; }

        HashSet<string> ImageTypeList { get; }

        HashSet<string> AudioTypeList { get; }

        /// <summary>
        /// Returns the chosen paths, or null when the dialog is cancelled.
        /// </summary>
        List<string> GetFilesByCommDialog(string filter, bool multiSelect = true);

        /// <summary>
        /// Returns the chosen file to save to, or null when the dialog is cancelled.
        /// </summary>
        string SaveFileByCommDialog(string initialDirectory, string filter, string title, string defaultName, string defaultExt);
    }
}
