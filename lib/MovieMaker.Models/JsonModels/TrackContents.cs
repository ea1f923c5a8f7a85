using System.Collections.Generic;
using MovieMaker.Models.Model.EnumType;

namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// Adds a track; the main track is the one clips go to first.
    /// </summary>
    public class AddTrackContent
    {
        public AddTrackContent(TrackType trackType, string trackId, bool isMain)
        {
            TrackType = trackType;
            TrackID = trackId;
            IsMain = isMain;
        }

        public TrackType TrackType { get; set; }

        public string TrackID { get; set; }

        public bool IsMain { get; set; }
    }

    /// <summary>
    /// A transition between clip A (on TrackID_A at Index_A) and clip B (on TrackID_B at Index_B).
    /// Duration is in seconds.
    /// </summary>
    public class AddTransitionContent : ContentBase
    {
        public int BeginTime { get; set; }

        public int EndTime { get; set; }

        public string ClipAID { get; set; }

        public string ClipBID { get; set; }

        public double Duration { get; set; }

        public TransitionType TransitionType { get; set; }

        public Dictionary<object, object> Property { get; set; }

        public TransitionCategory TrackType { get; set; }

        public string TrackID_A { get; set; }

        public string TrackID_B { get; set; }

        public string Title { get; set; }

        public int Index_A { get; set; }

        public int Index_B { get; set; }
    }

    /// <summary>
    /// An audio item of a project: its clip, its filters (fades, volume) and the transition that
    /// mixes it in.
    /// </summary>
    public class AudioClipContent
    {
        public AddClipContent ClipData { get; set; }

        public List<AddFilterContent> Effects { get; set; } = new List<AddFilterContent>();

        public AddTransitionContent TranContent { get; set; }
    }
}
