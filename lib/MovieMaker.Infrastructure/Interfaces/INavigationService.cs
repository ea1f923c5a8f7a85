namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// Navigates between the module views of the shell.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Puts the view into the region named by its RegionName. Returns false when the view is
        /// already the active main view.
        /// </summary>
        bool LoadModuleView(IView view);

        /// <summary>
        /// Clears the region. Returns false for an unregistered region.
        /// </summary>
        bool CloseView(string regionName);

        /// <summary>
        /// Hands each menu command to the shell in order; the shell runs and checks the first one.
        /// The items are the shell's menu commands (the shell lives in the application assembly).
        /// </summary>
        void SetNavigationMetadata(params object[] shellMenuItems);

        /// <summary>
        /// Reselects the module of the last view loaded into the main region.
        /// </summary>
        void RedirectToLastModule();
    }
}
