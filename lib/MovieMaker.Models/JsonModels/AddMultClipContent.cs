using System.Collections.Generic;

namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// A composite clip (photo album template) made of sub clips that tile its length.
    /// </summary>
    public class AddMultClipContent : AddClipContent
    {
        /// <summary>Length of the composite in frames.</summary>
        public string Length { get; set; }

        public string Repeat { get; set; }

        public string RepeatHead { get; set; }

        public string RepeatTail { get; set; }

        public string BlankLen { get; set; }

        public string TransitionId { get; set; }

        public Dictionary<object, object> Property { get; set; }

        public object FilterContent { get; set; }

        public int BeginTime { get; set; }

        public int EndTime { get; set; }

        public List<SubClip> SubClips { get; set; } = new List<SubClip>();

        /// <summary>
        /// One media slot of the composite. TrackIn..TrackOut is its span in the composite;
        /// In..Out the part of the media it plays (the same length).
        /// </summary>
        public class SubClip : AddClipContent
        {
            public string TrackIn { get; set; }

            public string TrackOut { get; set; }

            /// <summary>Size of the media the slot plays.</summary>
            public ClipProfile Profile { get; set; } = new ClipProfile();
        }
    }

    /// <summary>
    /// Frame size of a sub clip's media.
    /// </summary>
    public class ClipProfile
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>
    /// Alter command for sub clips of a composite: the sub clips replace those with the same ID.
    /// </summary>
    public class AlterMultiClipContent
    {
        public AlterMultiClipContent(AddMultClipContent multiClip, int index, List<AddMultClipContent.SubClip> subClips)
        {
            ID = multiClip.ID;
            TrackID = multiClip.TrackID;
            Resource = multiClip.Resource;
            Index = index;
            SubClips = subClips;
        }

        public string ID { get; set; }

        public string TrackID { get; set; }

        /// <summary>The composite's own resource (its html page).</summary>
        public string Resource { get; set; }

        /// <summary>Position of the composite on its track.</summary>
        public int Index { get; set; }

        public List<AddMultClipContent.SubClip> SubClips { get; set; }
    }
}
