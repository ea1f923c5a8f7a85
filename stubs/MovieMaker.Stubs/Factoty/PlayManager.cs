// Stand-in for the native engine's player: drives the engine behind a client connection and reports
// its position and state. The engine keeps the position; nothing is drawn into the window.
using System;
using System.Threading;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Communication;
using MovieMaker.Models;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;

namespace MovieMaker.Bll.Factoty
{
    public class PlayManager : IPlay
    {
        /// <summary>How often progress is reported while playing.</summary>
        private const int ProgressInterval = 100;

        private readonly object _Lock = new object();
        private readonly MovieMakerClient _Client;
        private readonly int _WindowId;
        private readonly string _Profile;
        private readonly Timer _Timer;
        private PlayStatus _Status = PlayStatus.Stopped;

        public PlayManager(IMovieMakerClient client, int hwnd, int width, int height, string profile)
        {
            _Client = (MovieMakerClient)client;
            _WindowId = hwnd;
            _Profile = profile;
            PlayWidth = width;
            PlayHeight = height;
            Engine?.OpenWindow(hwnd, width, height, profile);
            _Timer = new Timer(OnTick, null, Timeout.Infinite, Timeout.Infinite);
        }

        public event EventHandler<PlayProgressInfo> OnPlayProgressChanged;

        public event EventHandler<PlayStatus> OnPlayStatusChanged;

        public PlayStatus Status
        {
            get
            {
                lock (_Lock)
                {
                    return _Status;
                }
            }
        }

        public int PlayWidth { get; set; }

        public int PlayHeight { get; set; }

        public int CurrentFrameNo
        {
            get { return Engine?.Position ?? 0; }
        }

        public int TotalFrameNo
        {
            get { return Engine?.TotalFrames ?? 0; }
        }

        public string CurrentTimeStr
        {
            get { return TimeStr(CurrentFrameNo); }
        }

        public string TotalTimeStr
        {
            get { return TimeStr(TotalFrameNo); }
        }

        /// <summary>The engine behind the connection now (null while it is closed).</summary>
        private EngineProcess Engine
        {
            get { return _Client.Engine; }
        }

        /// <summary>Plays from that frame; false when there is no engine or nothing to play.</summary>
        public bool Play(int frame)
        {
            var engine = Engine;
            if (engine == null)
            {
                return false;
            }
            engine.Play(frame);
            if (!engine.IsPlaying)
            {
                return false;
            }
            SetStatus(PlayStatus.Playing);
            _Timer.Change(0, ProgressInterval);
            return true;
        }

        public void Pause()
        {
            Engine?.Pause();
            SetStatus(PlayStatus.Pause);
            ReportProgress();
        }

        /// <summary>Stops and goes back to the first frame.</summary>
        public void Stop()
        {
            Engine?.Stop();
            SetStatus(PlayStatus.Stopped);
            ReportProgress();
        }

        /// <summary>One frame back, paused.</summary>
        public void Back()
        {
            Step(-1);
        }

        /// <summary>One frame on, paused.</summary>
        public void Next()
        {
            Step(1);
        }

        /// <summary>Moves to the frame; playback goes on unless the mode is pause.</summary>
        public void Seek(int frame, MovieCommand seekCommand)
        {
            var engine = Engine;
            if (engine == null)
            {
                return;
            }
            engine.Seek(frame);
            if (seekCommand == MovieCommand.pause && Status == PlayStatus.Playing)
            {
                engine.Pause();
                SetStatus(PlayStatus.Pause);
            }
            ReportProgress();
        }

        /// <summary>Reloads the timeline into the player at that size and frame, playing or not.</summary>
        public void RePlay(int width, int height, int position, bool autoPlay)
        {
            var engine = Engine;
            if (engine == null)
            {
                return;
            }
            PlayWidth = width;
            PlayHeight = height;
            engine.OpenWindow(_WindowId, width, height, _Profile);
            if (autoPlay)
            {
                Play(position);
                return;
            }
            engine.Pause();
            engine.Seek(position);
            if (Status == PlayStatus.Playing)
            {
                SetStatus(PlayStatus.Pause);
            }
            ReportProgress();
        }

        public void ResizeWin(int width, int height)
        {
            Engine?.Resize(width, height);
        }

        public bool SetVolume(double volume)
        {
            var engine = Engine;
            return engine != null && engine.SetVolume(volume);
        }

        private void Step(int frames)
        {
            var engine = Engine;
            if (engine == null)
            {
                return;
            }
            engine.Pause();
            engine.Seek(engine.Position + frames);
            if (Status == PlayStatus.Playing)
            {
                SetStatus(PlayStatus.Pause);
            }
            ReportProgress();
        }

        /// <summary>
        /// While playing: reports the position. At the end of the timeline the player reports
        /// FINISH, then stops and goes back to the first frame.
        /// </summary>
        private void OnTick(object state)
        {
            var engine = Engine;
            if (Status != PlayStatus.Playing || engine == null)
            {
                _Timer.Change(Timeout.Infinite, Timeout.Infinite);
                return;
            }
            ReportProgress();
            if (!engine.IsPlaying)
            {
                _Timer.Change(Timeout.Infinite, Timeout.Infinite);
                if (engine.Position < Math.Max(engine.TotalFrames - 1, 0))
                {
                    // Paused by a command sent to the engine directly.
                    SetStatus(PlayStatus.Pause);
                    return;
                }
                SetStatus(PlayStatus.FINISH);
                Stop();
            }
        }

        private void SetStatus(PlayStatus status)
        {
            lock (_Lock)
            {
                if (_Status == status)
                {
                    return;
                }
                _Status = status;
            }
            OnPlayStatusChanged?.Invoke(this, status);
        }

        private void ReportProgress()
        {
            int current = CurrentFrameNo;
            int total = TotalFrameNo;
            OnPlayProgressChanged?.Invoke(this, new PlayProgressInfo
            {
                CurrentFrameNo = current,
                TotalFrameNo = total,
                CurrentTimeStr = TimeStr(current),
                TotalTimeStr = TimeStr(total)
            });
        }

        /// <summary>hh:mm:ss.ff (hundredths) at the engine's frame rate.</summary>
        private string TimeStr(int frame)
        {
            double fps = Engine?.Fps ?? 25;
            return TimeSpan.FromSeconds(frame / fps).ToString(@"hh\:mm\:ss\.ff");
        }
    }
}
