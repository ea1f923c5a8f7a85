using System.Threading.Tasks;
using System.Windows;

namespace MovieMaker.UICommon.ITF
{
    /// <summary>
    /// Shows windows modally over the application's main window.
    /// </summary>
    public interface IShowModalBox
    {
        /// <summary>
        /// The window that later modal windows are shown over.
        /// </summary>
        void SetMainWindow(Window mainWindow);

        /// <summary>
        /// Returns at once; the task completes with the window's result when it closes.
        /// </summary>
        Task<bool?> ShowModalBoxAsync(Window window);
    }
}
