using System;
using System.Diagnostics;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Common.Utls
{
    public static class WebUriUtil
    {
        /// <summary>Opens uri in the default browser. Failures are logged to logger, never thrown.</summary>
        public static void OpenUriBySystemDefaultBrowser(string uri, ILog logger = null)
        {
            try
            {
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                logger?.Log(LogType.Error, "open uri fail: " + uri, ex);
            }
        }
    }
}
