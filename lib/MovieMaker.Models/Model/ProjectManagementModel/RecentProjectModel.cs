using System;

namespace MovieMaker.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// A row of the start screen's recent-project list (sorted by Name, LastEditTime, Size or
    /// Type).
    /// </summary>
    public class RecentProjectModel
    {
        public string Name { get; set; }

        /// <summary>The project file.</summary>
        public string SavePath { get; set; }

        /// <summary>The engine's project file.</summary>
        public string CppSavePath { get; set; }

        public bool IsAutoSave { get; set; }

        public string Type { get; set; }

        public DateTime LastEditTime { get; set; }

        /// <summary>Size of the project file in bytes.</summary>
        public long Size { get; set; }

        /// <summary>False when the project file is gone (moved or deleted).</summary>
        public bool CanUse { get; set; }
    }
}
