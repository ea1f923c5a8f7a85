using System.Windows.Forms.Integration;

namespace WelteTra.CustomControls
{
    /// <summary>
    /// The embedded web page of the template preview and the advertising window: the Windows
    /// Forms web browser hosted in WPF. Setting UrlAddress navigates to it; DisposeBrowser releases
    /// the browser when its window has closed.
    /// </summary>
    public class GeckoFXWebBrowser : WindowsFormsHost
    {
        private readonly System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser
        {
            ScriptErrorsSuppressed = true
        };

        public GeckoFXWebBrowser()
        {
            Child = browser;
        }

        public string UrlAddress
        {
            set { browser.Navigate(value); }
        }

        public void SuspendLayout()
        {
            browser.SuspendLayout();
        }

        public void ResumeLayout()
        {
            browser.ResumeLayout();
        }

        public void DisposeBrowser()
        {
            browser.Dispose();
        }
    }
}
