using System;
using System.Windows.Controls;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Plugin
{
    /// <summary>
    /// An embedded browser. CreateView makes the view once; RefershView then navigates it.
    /// </summary>
    public class BrowserPlugin : IDisposable
    {
        private const string BlankPage = "about:blank";

        private readonly ILog m_logger;
        private WebBrowser m_browser;

        public BrowserPlugin(ILog logger)
        {
            m_logger = logger;
        }

        /// <summary>
        /// The browser element; null until CreateView and after Dispose.
        /// </summary>
        public object View => m_browser;

        public void CreateView()
        {
            m_browser = new WebBrowser();
            m_logger.Log(LogType.Info, "browser view created");
        }

        /// <summary>
        /// Navigates the view; an empty url shows a blank page. Does nothing before CreateView.
        /// </summary>
        public void RefershView(string url)
        {
            m_browser?.Navigate(string.IsNullOrEmpty(url) ? BlankPage : url);
        }

        public void Dispose()
        {
            m_browser?.Dispose();
            m_browser = null;
        }
    }
}
