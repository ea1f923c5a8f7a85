namespace MovieMaker.Models.Model.EnumType
{
    /// <summary>
    /// Track kinds of AddTrackContent; each engine context has its own names.
    /// </summary>
    public enum TrackType
    {
        Video,
        VideoOnly,
        Audio,
        VideoTrack,
        VOA,
        V,
        A
    }

    /// <summary>
    /// Clip kinds; the name is the value sent as AddClipContent.Type.
    /// </summary>
    public enum ClipType
    {
        VideoClip,
        audio
    }

    /// <summary>
    /// Track kind a transition joins (AddTransitionContent.TrackType).
    /// </summary>
    public enum TransitionCategory
    {
        Video
    }

    /// <summary>
    /// Where a transition sits between clip A and clip B: before the cut, over it, or after it;
    /// the preview player's modes place it inside the clips.
    /// </summary>
    public enum TransitionType
    {
        PREFIX,
        OVERLAP,
        POSTFIX,
        TimeInternal,
        IncludeInternalA,
        IncludeInternalB
    }

    /// <summary>
    /// Help videos; the name is also the video's file name (&lt;name&gt;.webm).
    /// </summary>
    public enum HelpVideoEnum
    {
        ProjectWindowVideo
    }
}
