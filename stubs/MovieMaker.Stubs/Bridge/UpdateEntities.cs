// Stand-in data of the update server: its answer to a version check and the download callbacks.
using System;
using System.Collections.Generic;

namespace MovieMaker.Bridge.SingleFlow.Update
{
    public class UpdateResponseEntity
    {
        /// <summary>True when a newer version than the running one exists.</summary>
        public bool CheckUpdate { get; set; }

        public List<string> UpgradeInfos { get; set; }

        public string UpdateVersionDisPlayStr { get; set; }

        public string UpdateDescription { get; set; }

        public UpdateVersionInfo UpdateInfo { get; set; }

        /// <summary>Set by the update window to the downloaded installer.</summary>
        public string FullyDownLoadPath { get; set; }
    }

    public class UpdateVersionInfo
    {
        public string LatestVersion { get; set; }
    }

    public class UpdateRequestEntity
    {
        /// <summary>Download progress, 0-100.</summary>
        public Action<int> UpdateProgressAction { get; set; }

        /// <summary>Called with sender = the downloaded installer's path.</summary>
        public Action<object, EventArgs> DownloadCompleteAction { get; set; }

        public Action<Exception> DownloadErrorAction { get; set; }
    }
}
