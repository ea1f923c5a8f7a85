namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// A view that the navigation service puts into the shell region named by RegionName.
    /// </summary>
    public interface IView
    {
        string ModuleName { get; }

        /// <summary>
        /// One of the RegionNames constants.
        /// </summary>
        string RegionName { get; }

        void Activate();
    }
}
