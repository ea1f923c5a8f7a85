namespace MovieMaker.Models.Model.EnumType
{
    /// <summary>
    /// State of a player. The screens name the same states differently (play/Playing/playing,
    /// pause/Pause/paused, Stopped/close/unknown), so the synonyms share one value and a player
    /// reporting Playing is also seen as play, playing and Play.
    /// </summary>
    public enum PlayStatus
    {
        Playing = 0,
        play = Playing,
        playing = Playing,
        Play = Playing,

        Pause = 1,
        pause = Pause,
        paused = Pause,

        Stopped = 2,
        close = Stopped,
        unknown = Stopped,

        /// <summary>The export run reached its end.</summary>
        FINISH = 4
    }
}
