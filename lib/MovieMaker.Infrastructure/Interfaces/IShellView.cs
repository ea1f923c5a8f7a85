namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// The shell window as the navigation service sees it.
    /// </summary>
    public interface IShellView
    {
        string ActiveModule { get; set; }

        /// <summary>
        /// Adds a menu button for the shell's menu command; the first one added is executed and
        /// checked.
        /// </summary>
        void AddMenuItem(object info);

        /// <summary>
        /// Executes and checks the menu of a known module; an unknown name is ignored.
        /// </summary>
        void ActiveModuleByName(string moduleName);
    }
}
