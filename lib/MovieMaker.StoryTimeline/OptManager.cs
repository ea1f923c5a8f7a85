using MovieMaker.Models.Model.ProjectManagementModel;

namespace MovieMaker.StoryTimeline
{
    /// <summary>
    /// The timeline's operation manager for the open project. Its OptData is the live project
    /// data: changes made through OptData.Logs stay in the project.
    /// </summary>
    public class OptManager
    {
        public OptManager(OperationLog logs)
        {
            OptData = new TimelineOptData(logs);
        }

        public TimelineOptData OptData { get; }
    }

    /// <summary>
    /// The clip and track layout of the open project (its operation log).
    /// </summary>
    public class TimelineOptData
    {
        public TimelineOptData(OperationLog logs)
        {
            Logs = logs;
        }

        public OperationLog Logs { get; }
    }
}
