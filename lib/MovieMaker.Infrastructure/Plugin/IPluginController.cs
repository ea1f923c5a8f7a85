using System;
using System.Threading.Tasks;

namespace MovieMaker.Plugin
{
    /// <summary>
    /// Holds the plug-ins of a window. Dispose disposes the browser view too.
    /// </summary>
    public interface IPluginController : IDisposable
    {
        /// <summary>
        /// The embedded browser; null until LoadBrowserTask has completed.
        /// </summary>
        BrowserPlugin BrowserPlugin { get; }

        /// <summary>
        /// Completes once BrowserPlugin is available.
        /// </summary>
        Task LoadBrowserTask { get; }
    }
}
