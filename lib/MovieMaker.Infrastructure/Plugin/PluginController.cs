using System.Threading.Tasks;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Plugin
{
    /// <summary>
    /// The browser is WPF's own WebBrowser, which needs nothing loaded first: the plug-in exists
    /// from construction on, so LoadBrowserTask has already completed. Construct it on the UI
    /// thread.
    /// </summary>
    public class PluginController : IPluginController
    {
        public PluginController(ILog logger)
        {
            BrowserPlugin = new BrowserPlugin(logger);
            LoadBrowserTask = Task.CompletedTask;
        }

        public BrowserPlugin BrowserPlugin { get; }

        public Task LoadBrowserTask { get; }

        public void Dispose()
        {
            BrowserPlugin.Dispose();
        }
    }
}
