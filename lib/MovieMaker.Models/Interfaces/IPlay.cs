/*
 * Positions are frame numbers: Play starts from a frame, Seek takes a frame plus a MovieCommand,
 * and CurrentFrameNo and TotalFrameNo report where playback is, beside the formatted time strings;
 * listeners learn of progress and status changes only through the two events.
 */
using System;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;

namespace MovieMaker.Models.Interfaces
{
    /// <summary>
    /// A player on an engine window. The events may come from a worker thread.
    /// </summary>
    public interface IPlay
    {
        PlayStatus Status { get; }

        int CurrentFrameNo { get; }

        int TotalFrameNo { get; }

        string CurrentTimeStr { get; }

        string TotalTimeStr { get; }

        int PlayWidth { get; set; }

        int PlayHeight { get; set; }

        event EventHandler<PlayProgressInfo> OnPlayProgressChanged;

        event EventHandler<PlayStatus> OnPlayStatusChanged;

        bool Play(int frame);

        void Pause();

        void Stop();

        void Back();

        void Next();

        void Seek(int frame, MovieCommand seekCommand);

        bool SetVolume(double volume);

        void RePlay(int width, int height, int position, bool autoPlay);

        void ResizeWin(int width, int height);
    }
}
