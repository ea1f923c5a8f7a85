namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// The current project's save state.
    /// </summary>
    public interface IProjectManager
    {
        /// <summary>
        /// The project has been saved at least once.
        /// </summary>
        bool Saved { get; }

        /// <summary>
        /// The project has unsaved edits.
        /// </summary>
        bool Changed { get; }

        void DeleteAutoSaveProject(string name);
    }
}
