/*
 * Places views into named shell regions through the region manager and tracks which module's
 * main-region view is active. LoadModuleView runs under a lock and skips the view that is already
 * active. For edit-region views it shows the shell's TempPlaySpace, then hands the view to the
 * region manager; only main-region views update the shell's ActiveModule and the remembered view.
 * CloseView collapses that play space again for the edit region and empties the region.
 * RedirectToLastModule re-activates the remembered module, so it expects a main-region view to
 * have been loaded first.
 */
using System.Windows;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;

namespace WelteTra.Services
{
    /// <summary>
    /// Navigation service to navigate between views
    /// </summary>
    public class NavigationService : INavigationService
    {
        #region Fields

        private readonly IRegionManager _regionManager;
        private readonly IShellView _shellView;
        private IView _activeView;
        /// <summary>
        /// Serializes LoadModuleView's compare-then-assign of _activeView; CloseView and the other
        /// methods do not take this lock.
        /// </summary>
        private object syncLock = new object();

        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="shellView"></param>
        /// <param name="regionManager"></param>
        public NavigationService(IShellView shellView, IRegionManager regionManager)
        {
            _shellView = shellView;
            _regionManager = regionManager;
        }
        #endregion

        #region Public Methods

        public string GetActiveModule()
        {
            return _shellView == null ? null : _shellView.ActiveModule;
        }

        public bool LoadModuleView(IView view)
        {
            lock (syncLock)
            {
                // Compares by reference: loading the same main view instance again returns false
                // and leaves every region as it is. Non-main views are never stored here, so they
                // pass this check every time.
                if (view == _activeView)
                {
                    return false;
                }

                // TempPlaySpace exists only on ShellView2, so other IShellView implementations
                // skip the visibility step and just get the view placed.
                if (view.RegionName == RegionNames.EditRegion)
                {
                    var shell = _shellView as ShellView2;
                    if (shell != null)
                    {
                        shell.TempPlaySpace.Visibility = Visibility.Visible;
                    }
                }

                // The bool result is not checked, so the method still returns true when no control
                // has registered under this region name.
                _regionManager.AddViewToRegion(view.RegionName, view);

                if (view.RegionName == RegionNames.MainRegion)
                {
                    _shellView.ActiveModule = view.ModuleName;
                    _activeView = view;
                }

                return true;
            }
        }

        public bool CloseView(string regionName)
        {
            if (regionName == RegionNames.EditRegion)
            {
                var shell = _shellView as ShellView2;
                if (shell != null)
                {
                    shell.TempPlaySpace.Visibility = Visibility.Collapsed;
                    shell.Focus();
                }
            }

            // False means no control was registered under regionName; for the edit region the play
            // space has already been collapsed by then.
            return _regionManager.RemoveViewFromRegion(regionName);

        }

        /// <summary>
        /// Each item goes to the shell as it is; ShellView2 casts it to MenuCommand, so items of
        /// any other type throw there.
        /// </summary>
        public void SetNavigationMetadata(params object[] shellMenuItems)
        {
            foreach (var item in shellMenuItems)
            {
                _shellView.AddMenuItem(item);
            }
        }

        public void RedirectToLastModule()
        {
            _shellView?.ActiveModuleByName(_activeView.ModuleName);
        }

        #endregion


    }
}
