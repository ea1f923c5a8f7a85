using System;
using System.Collections.Generic;
using System.Threading;
using MovieMaker.Models;

namespace MovieMaker.Bridge.Models
{
    /// <summary>
    /// The missing online materials of a project and the callbacks that report their download.
    /// </summary>
    public class LostOnlineMaterialDownloadEntity
    {
        public List<MaterialModel> LostOnlineMaterials { get; set; }

        /// <summary>(material id, downloaded, total size, progress percent)</summary>
        public Action<string, bool, int, int> DownloadEventHandle { get; set; }

        public Action DownloadQueueCompletionHandle { get; set; }

        public Action ConfigDownloadCompletionHandle { get; set; }

        public CancellationToken Token { get; set; }
    }
}
