namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// A module of the shell. The loader orders the modules by SortIndex, ascending, and calls
    /// Initialize on the UI thread, where the module registers its menu entries or loads its view.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Position of this module among the registered modules.
        /// </summary>
        int SortIndex { get; }

        void Initialize();
    }
}
