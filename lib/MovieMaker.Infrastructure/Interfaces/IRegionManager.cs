namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// The named content regions of the shell.
    /// </summary>
    public interface IRegionManager
    {
        bool RemoveViewFromRegion(string regionName);

        bool AddViewToRegion(string regionName, object view);
    }
}
