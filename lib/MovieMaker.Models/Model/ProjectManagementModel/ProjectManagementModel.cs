using System;
using System.IO;
using System.Linq;
using MovieMaker.Common.Utls;

namespace MovieMaker.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// A project file: its operation logs and where it and the engine's project are saved.
    /// </summary>
    public class ProjectManagementModel : ICloneable
    {
        /// <summary>The operation log a project holds (same data as the plain OperationLog).</summary>
        public class OperationLog : Model.ProjectManagementModel.OperationLog
        {
            public OperationLog()
            {
            }

            internal OperationLog(Model.ProjectManagementModel.OperationLog source)
                : base(source)
            {
            }
        }

        /// <summary>A new project gets an id of its own; a loaded one keeps its saved id.</summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        public OperationLogList _OperationLogs { get; set; } = new OperationLogList();

        /// <summary>"normal" (or empty) or "photoalbum".</summary>
        public string TplType { get; set; }

        /// <summary>"Movie Project" or "Movie Template".</summary>
        public string Type { get; set; }

        /// <summary>The engine's MLT file of the template the project was made from.</summary>
        public string XmlFile { get; set; }

        public string SavePath { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The engine's project file of the saved project:
        /// RecentProjectsCachePath\&lt;Id&gt;\&lt;Id&gt;.mlt.
        /// </summary>
        public string CppProjectSavePath
        {
            get { return Path.Combine(PathUtils.RecentProjectsCachePath, Id, Id + ".mlt"); }
        }

        /// <summary>
        /// A copy whose log list and logs are its own (changing them leaves this project alone);
        /// the clips, audio items and filters in them are shared.
        /// </summary>
        public object Clone()
        {
            var copy = (ProjectManagementModel)MemberwiseClone();
            copy._OperationLogs = new OperationLogList();
            copy._OperationLogs.AddRange(_OperationLogs.Select(log => new OperationLog(log)));
            return copy;
        }
    }
}
