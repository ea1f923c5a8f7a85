/*
 * Drives the template editor's player strip from one IPlay. The constructor binds the four
 * commands to the player, attaches the progress handler through HookPlayProgressChanged and
 * subscribes to status changes. Progress reports copy the frame count and current frame into
 * TotalProgress and PlayProgress. Status reports and the Play and Pause commands set IsPlayEnable
 * and IsPauseEnable to opposite values, so one of the two buttons is enabled at a time.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using MovieMaker.Models.Base;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model.EnumType;

namespace MovieMaker.Models.Model.Templates
{
    /// <summary>
    /// The player strip of the template editor: progress bar and back/play/pause/next buttons.
    /// The progress follows the player from construction until UnHookPlayProgressChanged; Play and
    /// Pause follow its status (Play comes back when the preview ends).
    /// </summary>
    public class PlayInfoViewModel : ObservableObject
    {
        private readonly IPlay _Player;
        /// <summary>
        /// Tracks whether OnPlayProgressChanged is attached, so repeated hook calls add the handler
        /// once and a single unhook removes it fully.
        /// </summary>
        private bool _Hooked;
        private int _PlayProgress;
        private int _TotalProgress;
        /// <summary>
        /// Play starts enabled and Pause disabled, the stopped state, until the player reports a
        /// status.
        /// </summary>
        private bool _IsPlayEnable = true;
        private bool _IsPauseEnable;

        public PlayInfoViewModel(IPlay player)
        {
            _Player = player;
            BackCommand = new CommandBase(o => _Player.Back());
            NextCommand = new CommandBase(o => _Player.Next());
            PlayCommand = new CommandBase(o => DoPlay());
            PauseCommand = new CommandBase(o => DoPause());
            HookPlayProgressChanged();
            _Player.OnPlayStatusChanged += OnPlayStatusChanged;
        }

        public ICommand BackCommand { get; }

        public ICommand PlayCommand { get; }

        public ICommand PauseCommand { get; }

        public ICommand NextCommand { get; }

        /// <summary>Frame the player is at.</summary>
        public int PlayProgress
        {
            get { return _PlayProgress; }
            set { Set(ref _PlayProgress, value); }
        }

        /// <summary>Number of frames of the movie.</summary>
        public int TotalProgress
        {
            get { return _TotalProgress; }
            set { Set(ref _TotalProgress, value); }
        }

        public bool IsPlayEnable
        {
            get { return _IsPlayEnable; }
            set { Set(ref _IsPlayEnable, value); }
        }

        public bool IsPauseEnable
        {
            get { return _IsPauseEnable; }
            set { Set(ref _IsPauseEnable, value); }
        }

        public void HookPlayProgressChanged()
        {
            if (!_Hooked)
            {
                _Player.OnPlayProgressChanged += OnPlayProgressChanged;
                _Hooked = true;
            }
        }

        public void UnHookPlayProgressChanged()
        {
            if (_Hooked)
            {
                _Player.OnPlayProgressChanged -= OnPlayProgressChanged;
                _Hooked = false;
            }
        }

        private void OnPlayProgressChanged(object sender, PlayProgressInfo e)
        {
            TotalProgress = e.TotalFrameNo;
            PlayProgress = e.CurrentFrameNo;
        }

        private void OnPlayStatusChanged(object sender, PlayStatus e)
        {
            // The PlayStatus synonyms share values, so Playing also matches play, playing and
            // Play; Pause matches pause and paused; Stopped matches close and unknown. FINISH
            // falls to default and leaves the buttons as they were.
            switch (e)
            {
                case PlayStatus.Playing:
                    IsPlayEnable = false;
                    IsPauseEnable = true;
                    break;
                case PlayStatus.Stopped:
                case PlayStatus.Pause:
                    IsPlayEnable = true;
                    IsPauseEnable = false;
                    break;
                default:
                    break;
            }
        }

        private void DoPlay()
        {
            // Resumes from the player's current frame. The buttons switch only when Play reports
            // success, so a failed start keeps Play enabled.
            if (_Player.Play(_Player.CurrentFrameNo))
            {
                IsPlayEnable = false;
                IsPauseEnable = true;
            }
        }

        private void DoPause()
        {
            // The buttons switch at once instead of waiting for a Pause status, which would set
            // the same values.
            _Player.Pause();
            IsPlayEnable = true;
            IsPauseEnable = false;
        }
    }
}
