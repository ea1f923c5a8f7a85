using System;

namespace MovieMaker.Models.Model
{
    /// <summary>
    /// Position report of a player (IPlay.OnPlayProgressChanged). Times are "hh:mm:ss.ff".
    /// </summary>
    public class PlayProgressInfo : EventArgs
    {
        public int CurrentFrameNo { get; set; }

        public int TotalFrameNo { get; set; }

        public string CurrentTimeStr { get; set; }

        public string TotalTimeStr { get; set; }
    }
}
