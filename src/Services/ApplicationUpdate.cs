using System;
using System.Windows;
using MovieMaker.Bridge.SingleFlow.Update;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using WelteTra.Modules.MenuModule.Views;

namespace WelteTra.Services
{
    /// <summary>
    /// The program's update check: silently at start-up (the update window appears only when a
    /// newer version exists) and on demand from the menu (the window checks and reports either
    /// way). Download progress goes to the callbacks of the open update window.
    /// </summary>
    public class ApplicationUpdate : SingletonBase<ApplicationUpdate>
    {
        private ApplicationUpdate()
        {
        }

        /// <summary>
        /// With no entity the version is checked here first. A failed check is only logged, so
        /// start-up goes on.
        /// </summary>
        public void CheckUpdateOnStartup(UpdateResponseEntity entity, bool autoStart, bool showTaskbar)
        {
            try
            {
                if (entity == null)
                {
                    entity = ApiClient.CheckVersion();
                }
                if (entity != null && entity.CheckUpdate)
                {
                    new CheckUpdateWindowxaml(entity, autoStart, showTaskbar).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "check update on startup failed: " + ex.Message, ex);
            }
        }

        public void ShowCheckUpdateWindow(Window owner)
        {
            var window = new CheckUpdateWindowxaml(null);
            window.Owner = owner;
            window.ShowDialog();
        }

        /// <summary>
        /// The callbacks of an earlier update window are dropped first, so only the newest window
        /// hears of the download.
        /// </summary>
        public void AddUpdateVersionEvent(Action<int> updateProgressAction, Action<object, EventArgs> downloadCompleteAction, Action<Exception> downloadErrorAction)
        {
            ApiClient.RemoveUpdateVersionEvent();
            ApiClient.AddUpdateVersionEvent(updateProgressAction, downloadCompleteAction, downloadErrorAction);
        }
    }
}
