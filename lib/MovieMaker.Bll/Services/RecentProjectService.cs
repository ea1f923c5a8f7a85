using MovieMaker.Infrastructure.Interfaces;

namespace MovieMaker.Bll.Services
{
    /// <summary>The recent-project store as an application service (see RecentProjectRepository).</summary>
    internal class RecentProjectService : IRecentProject
    {
    }
}
