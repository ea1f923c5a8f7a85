namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// The recent-project list service, as the shell holds it.
    /// </summary>
    public interface IRecentProject
    {
    }
}
