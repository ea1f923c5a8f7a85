namespace MovieMaker.StoryTimeline.TimeLine
{
    /// <summary>
    /// One tile of the timeline: a clip, a music clip or a transition, on its track from its first
    /// to its last frame.
    /// </summary>
    public class TimeLineItem : ITimeLineItem
    {
        public TimeLineItem(object contentData, string trackId, string title, int start, int end)
        {
            ContentData = contentData;
            TrackID = trackId;
            Title = title;
            Start = start;
            End = end;
        }

        /// <summary>
        /// An AddClipContent (video or picture clip), an AudioClipContent (music clip) or an
        /// AddTransitionContent.
        /// </summary>
        public object ContentData { get; }

        public string TrackID { get; }

        public string Title { get; }

        public int Start { get; }

        public int End { get; }
    }
}
