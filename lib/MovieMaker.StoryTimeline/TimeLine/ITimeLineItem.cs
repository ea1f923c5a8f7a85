namespace MovieMaker.StoryTimeline.TimeLine
{
    /// <summary>
    /// An item on the timeline. It is the payload of TimeLineTokenType.SelectedChanged and
    /// SelectionChanged_Token; the payload is null when nothing is selected.
    /// </summary>
    public interface ITimeLineItem
    {
        /// <summary>
        /// The engine content behind the item: an AddClipContent for video and image clips,
        /// an AudioClipContent for music clips, an AddTransitionContent for transitions.
        /// </summary>
        object ContentData { get; }
    }
}
