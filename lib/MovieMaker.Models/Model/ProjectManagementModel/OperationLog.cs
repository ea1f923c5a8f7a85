using System.Collections.Generic;
using MovieMaker.Models.JsonModels;
using Newtonsoft.Json;

namespace MovieMaker.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// The track contents of a project: clips, audio items, filters and transitions.
    /// </summary>
    public class OperationLog
    {
        public OperationLog()
        {
        }

        /// <summary>A log holding the same contents as the given one (new lists, same items).</summary>
        protected OperationLog(OperationLog source)
        {
            _videos.AddRange(source._videos);
            _Audios.AddRange(source._Audios);
            _filters.AddRange(source._filters);
            _transitions.AddRange(source._transitions);
            _DefaultAudio = source._DefaultAudio;
        }

        [JsonProperty(ItemConverterType = typeof(ClipContentConverter))]
        public List<AddClipContent> _videos { get; set; } = new List<AddClipContent>();

        public List<AudioClipContent> _Audios { get; set; } = new List<AudioClipContent>();

        public TrackFilters _filters { get; set; } = new TrackFilters();

        /// <summary>The background music the project falls back to.</summary>
        public AudioClipContent _DefaultAudio { get; set; }

        public List<AddTransitionContent> _transitions { get; set; } = new List<AddTransitionContent>();
    }

    /// <summary>
    /// The operation logs of a project. Add takes any OperationLog and keeps it as a
    /// ProjectManagementModel.OperationLog (a plain one is copied into one).
    /// </summary>
    public class OperationLogList : List<ProjectManagementModel.OperationLog>
    {
        public void Add(OperationLog log)
        {
            base.Add(log as ProjectManagementModel.OperationLog ?? new ProjectManagementModel.OperationLog(log));
        }
    }
}
