/*
 * View model for the player panel. It builds the engine's timeline tracks through the client
 * proxy, exposes the playback commands and the enable flags the view binds to, and reacts to
 * messenger tokens from the timeline and text-edit views. InitiPlayManager must run before any
 * command or token that touches PlayManager, since that static field is assigned only there. It
 * subscribes the engine's progress and status events, which then drive the time strings, the
 * slider position, IsPlaying and, through SetReady, the button flags. Text editing is tracked with
 * editTextTuple and _IsPreviewFont: entering edit disables most controls, and a pause or frame
 * message looks up the top text at that frame to reopen the editor on it.
 */
using MVVMLight.Messaging;
using WelteTra.AppStart;
using WelteTra.Primitives.Controls;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MovieMaker.Models.Base;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.FullScreen;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using WelteTra.Components;
using MovieMaker.StoryTimeline;
using MovieMaker.Models.Interfaces;
using MovieMaker.Common.Utls;
using WelteTra.ViewModels;

namespace WelteTra.Modules.PlayerMainModel
{
    public class PlayerMainVM : ViewModelBase
    {

        #region 字段
        /// <summary>
        /// Static, so it is shared by every instance; InitiPlayManager assigns it and also
        /// registers it as the IPlay service.
        /// </summary>
        public static IPlay PlayManager;
        public static IMovieMakerClient ClientProxy;
        /// <summary>
        /// Readiness from the last progress event: true once the engine reports a nonzero total
        /// frame count. The edit tokens reuse it when they call SetReady.
        /// </summary>
        public bool isBtnEnable = false;
        /// <summary>
        /// Volume saved by VolumeCommandExecute before muting and restored on the next toggle.
        /// </summary>
        public int oldsliderVolum;
        private int _Width;
        private int _Height;
        private int _Soundvolume;
        /// <summary>
        /// Slider maximum. The progress handler resets it to 100 on every event and replaces it
        /// with the engine's count only when that count is positive.
        /// </summary>
        private int _TotalFrameNo = 1;
        private int _RealTimePro;
        /// <summary>
        /// Engine volume as a fraction from 0 to 1, recomputed in Setvolume as Soundvolume / 100.
        /// </summary>
        private double volume = 10;
        private bool _IsSilence = true;
        private bool _PlayEnable;
        private bool _StopEnable;
        private bool _OnEnable;
        private bool _NextEnable;
        private bool _ReStartEnable;
        private bool _VoiceEnable;
        private bool _FullScreenEnable;
        private bool _ProcessBarEnable;
        private bool _IsPlaying;
        private bool _IsEditFont;

        private string currentTimeStr = "00:00:00:00";
        private string totalTimeStr = "00:00:00:00";
        /// <summary>
        /// 是否隐藏播放器面板
        /// </summary>
        private bool _IsHiddenPlayPanel = true;

        /// <summary>
        /// 预览字幕
        /// </summary>
        private bool _IsPreviewFont = true;
        /// <summary>
        /// 是否需要执行播放命令
        /// </summary>
        bool isPlayCommand;
        #endregion

        #region 属性

        public string CurrentTimeStr
        {
            get { return currentTimeStr; }
            set { SetProperty(ref currentTimeStr, value); }
        }
        public string TotalTimeStr
        {
            get { return totalTimeStr; }
            set { SetProperty(ref totalTimeStr, value); }
        }

        public int Soundvolume
        {
            get { return _Soundvolume; }
            set
            {
                // The engine is called only on a real change; setting the same value again skips
                // SetVolume.
                if (SetProperty(ref _Soundvolume, value))
                {
                    Setvolume();
                }
            }
        }

        public bool IsSilence
        {
            get { return _IsSilence; }
            set { SetProperty(ref _IsSilence, value); }
        }

        public int TotalFrameNo
        {
            get
            {
                return _TotalFrameNo;
            }
            set { SetProperty(ref _TotalFrameNo, value); }
        }
        /// <summary>
        /// 滑块设置的值
        /// </summary>
        public int RealTimePro
        {
            // Seek runs only when the value changes through this setter. The progress handler
            // writes _RealTimePro directly and raises PropertyChanged itself, so positions
            // reported by the engine are not sent back as seeks.
            get { return _RealTimePro; }
            set
            {
                if (SetProperty(ref _RealTimePro, value))
                {
                    PlayManager.Seek(value, MovieCommand.SEEK_FROM_POSITION);
                }
            }
        }

        public bool PlayEnable
        {
            get { return _PlayEnable; }
            set { SetProperty(ref _PlayEnable, value); }
        }
        public bool StopEnable
        {
            get { return _StopEnable; }
            set { SetProperty(ref _StopEnable, value); }
        }
        public bool OnEnable
        {
            get { return _OnEnable; }
            set { SetProperty(ref _OnEnable, value); }
        }
        public bool NextEnable
        {
            get { return _NextEnable; }
            set { SetProperty(ref _NextEnable, value); }
        }
        public bool ReStartEnable
        {
            get { return _ReStartEnable; }
            set { SetProperty(ref _ReStartEnable, value); }
        }
        public bool VoiceEnable
        {
            get { return _VoiceEnable; }
            set { SetProperty(ref _VoiceEnable, value); }
        }
        public bool FullScreenEnable
        {
            get { return _FullScreenEnable; }
            set { SetProperty(ref _FullScreenEnable, value); }
        }
        public bool ProcessBarEnable
        {
            get { return _ProcessBarEnable; }
            set { SetProperty(ref _ProcessBarEnable, value); }
        }
        public bool IsPlaying
        {
            get { return _IsPlaying; }
            // Changed only by the status handler and by the pause-progress token.
            private set { SetProperty(ref _IsPlaying, value); }
        }

        public bool IsEditFont
        {
            get { return _IsEditFont; }
            set { SetProperty(ref _IsEditFont, value); }
        }
        /// <summary>
        /// 是否隐藏播放器面板
        /// </summary>
        public bool IsHiddenPlayPanel
        {
            get { return _IsHiddenPlayPanel; }
            set { SetProperty(ref _IsHiddenPlayPanel, value); }
        }

        /// <summary>
        /// Plain property with no change notification; the save-after-edit handler reads it to
        /// choose between full screen and resuming play.
        /// </summary>
        public bool IsFullScreen { get; set; }

        public DiagramCanvas DiagramCanvas
        {
            // Every view model gets the same canvas, taken from the DiagramCanvasManagement single
            // instance.
            get { return DiagramCanvasManagement.Get_Instance.DiagramCanvas; }
        }
        #endregion

        #region 构造函数
        public PlayerMainVM()
        {
            try
            {
                // Static and assigned again by each new instance; CreateTrack and every command
                // send go through it.
                ClientProxy = MovieMakerClient.DefaultContext;
                // An engine that cannot take the tracks yet leaves the controls and handlers
                // below in place; a new project sends the tracks again.
                try
                {
                    CreateTrack();
                }
                catch (Exception ex)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
                }
                InitiaCommand();
                // A new project rebuilds the tracks and then replays from frame 0 at the stored
                // size, which needs PlayManager to exist.
                Messenger.Default.Register<string>(this, MessageTokenType.CreateNewProject_Token, t =>
                {
                    CreateTrack();
                    Replay();
                });
                Messenger.Default.Register<string>(this, MessageTokenType.RePlay_Token, t =>
                {
                    Replay();
                });
                // Full screen once any text edit is saved: the view opens the window on FullScreen_Token.
                Messenger.Default.Register<bool?>(this, TimeLineTokenType.RenameHtml_Token, t => Messenger.Default.Send(t == true, TimeLineTokenType.FullScreen_Token));
                // true detaches both engine handlers, so progress stops reaching the UI, and marks
                // playback as stopped; false attaches them again.
                Messenger.Default.Register<bool>(this, MessageTokenType.PausePlayProgress_Token, t =>
                {
                    if (t)
                    {
                        PlayManager.OnPlayProgressChanged -= PlayManager_OnPlayProgressChanged;
                        PlayManager.OnPlayStatusChanged -= PlayManager_OnPlayStatusChanged;
                        IsPlaying = false;
                        return;
                    }
                    PlayManager.OnPlayProgressChanged += PlayManager_OnPlayProgressChanged;
                    PlayManager.OnPlayStatusChanged += PlayManager_OnPlayStatusChanged;
                });
                // Entering text edit keeps the tuple for frame syncing. With preview off,
                // SetReady leaves only Play enabled.
                MessengerHelper.Register<Tuple<OptManager, AddClipContent, string, string>>(this, TimeLineTokenType.AddMuItemInCanvas_Token, t =>
                {
                    editTextTuple = t;
                    IsHiddenPlayPanel = true;
                    IsEditFont = true;
                    _IsPreviewFont = false;
                    SetReady(isBtnEnable);
                });
                // Closing the editor always shows the panel. Only a true close leaves edit mode
                // and restores the preview controls; the play command sends false, which keeps
                // IsEditFont set.
                MessengerHelper.Register<bool>(this, TimeLineTokenType.CloseEditTextView_Token, t =>
                {
                    IsHiddenPlayPanel = false;
                    if (t)
                    {
                        IsEditFont = false;
                        _IsPreviewFont = true;
                        SetReady(isBtnEnable);
                    }
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("Play Get CloseEdit:{0}", t));
                });
                MessengerHelper.Register<bool>(this, TimeLineTokenType.SaveTextEditAfter_Token, t =>
                {
                    // The tuple is kept only while the main window's edit region still shows a
                    // FontEditView; otherwise it is cleared and later pauses do not look up text.
                    if (!((System.Windows.Application.Current.MainWindow as ShellView2)?.EditRegion?.Content is FontEditView))
                    {
                        editTextTuple = null;
                    }
                    // On a true save, full screen takes priority over a pending play.
                    // isPlayCommand, set by the play command during edit, resumes playback once
                    // and is then cleared.
                    if (t)
                    {
                        if (IsFullScreen)
                        {
                            IsHiddenPlayPanel = false;
                            Messenger.Default.Send<bool?>(true, TimeLineTokenType.RenameHtml_Token);
                            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "Play Send RenameHtml_Token");
                        }
                        else if (isPlayCommand)
                        {
                            IsHiddenPlayPanel = false;
                            Play();
                            isPlayCommand = false;
                        }
                        StopEnable = true;
                        Console.WriteLine(string.Format("IsHiddenPlayPanel:{0}", IsHiddenPlayPanel));
                    }
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("Play Get SaveTextEditAfter_Token:{0},IsFullScreen:{1},isPlayCommand:{2}", t, IsFullScreen, isPlayCommand));
                });
                // Frame messages re-check the text under that frame and send without the
                // dispatcher step the pause path uses.
                MessengerHelper.Register<int>(this, TimeLineTokenType.PlayFramePosition_Token, frame =>
                {
                    PauseTextEditEnabled(frame, false);
                });
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 播放事件
        /// </summary>
        public ICommand PlayCommand { get; private set; }
        /// <summary>
        /// Stop command.
        /// </summary>
        public ICommand StopCommand { get; private set; }
        /// <summary>
        /// restart event.
        /// </summary>
        public ICommand ReStartCommand { get; private set; }
        /// <summary>
        /// 倒退以后事件
        /// </summary>
        public ICommand OnCommand { get; private set; }
        /// <summary>
        /// 前进事件
        /// </summary>
        public ICommand NextCommand { get; private set; }
        /// <summary>
        /// full screen command.
        /// </summary>
        public ICommand FullScreenCommand { get; private set; }
        /// <summary>
        /// 音量事件
        /// </summary>
        public ICommand VolumeCommand { get; private set; }

        #endregion

        #region 方法
        /// <summary>
        /// During text edit, play is deferred: the editor is closed and the save-after handler
        /// calls Play if isPlayCommand is still set. Otherwise it toggles play and pause at once,
        /// and StopEnable is off while that runs.
        /// </summary>
        void PlayCommandExecute(object obj)
        {
            StopEnable = false;
            if (IsEditFont)
            {
                //先关闭文字编辑,并需要点击播放
                isPlayCommand = true;
                _IsPreviewFont = true;
                MessengerHelper.Send(TimeLineTokenType.CloseEditTextView_Token, false);
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "Play command Send CloseEdit");
            }
            else
            {
                Play();
                StopEnable = true;
            }
        }
        /// <summary>
        /// Runs the same Play toggle on a worker task, with PlayEnable off until the task finishes.
        /// </summary>
        void StopCommandExecute(object obj)
        {
            PlayEnable = false;
            Task.Factory.StartNew(() =>
            {
                Play();
                PlayEnable = true;
            });

        }
        void ReStartCommandExecute(object obj)
        {
            // Calls only Stop on the engine; it changes no flags here.
            PlayManager.Stop();
        }
        void PlayBack()
        {
            PlayManager.Back();
            // Re-enables Back only when the engine is not at frame 0; OnCommandExecute then sets
            // OnEnable again from RealTimePro.
            if (PlayManager.CurrentFrameNo != 0)
                OnEnable = true;
        }
        void PlayNext()
        {
            PlayManager.Next();
            NextEnable = true;
        }
        void OnCommandExecute(object obj)
        {
            // Back stays disabled while the step runs on a worker task, and afterwards only at
            // slider position 0.
            OnEnable = false;
            Task.Factory.StartNew(() =>
            {
                PlayBack();
                OnEnable = RealTimePro == 0 ? false : true;
            });
        }
        void NextCommandExecute(object obj)
        {
            NextEnable = false;
            Task.Factory.StartNew(() =>
            {
                PlayNext();
                NextEnable = true;
            });
        }
        void VolumeCommandExecute(object obj)
        {
            // Mute toggle: a nonzero volume is saved and set to 0, and at 0 the saved value comes
            // back. Example: 60 becomes 0 with 60 saved, and the next toggle gives 60. If nothing
            // was saved yet, oldsliderVolum is 0 and the volume stays at 0.
            if (Soundvolume == 0)
            {
                Soundvolume = oldsliderVolum;
            }
            else
            {
                oldsliderVolum = Soundvolume;
                Soundvolume = 0;
            }
        }

        /// <summary>
        /// 创建轨道
        /// </summary>
        private void CreateTrack()
        {
            // Creates the timeline first and then adds the tracks in this order: main video, two
            // audio tracks, and a second video track. Each command is built and sent separately.
            var json = CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_CREATE);
            ClientProxy.SendCommand(json);
            TrackType type = TrackType.Video;
            // A missing key gives null, which keeps the Video type; only the exact value "1"
            // selects VideoOnly.
            string isVidonly = ConfigurationManager.AppSettings.Get("IsVideOnly");
            if (!string.IsNullOrEmpty(isVidonly) && isVidonly == "1")
            {
                type = TrackType.VideoOnly;
            }
            AddTrackContent addvideotrack = new AddTrackContent(type, "Track0", true);
            json = CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_ADD_TRACK, addvideotrack);
            ClientProxy.SendCommand(json);
            AddTrackContent addaudiotrack = new AddTrackContent(TrackType.Audio, "AudioTrack0", false);
            json = CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_ADD_TRACK, addaudiotrack);
            ClientProxy.SendCommand(json);
            //配音轨道
            AddTrackContent addaudiotrack2 = new AddTrackContent(TrackType.Audio, "AudioTrack1", false);
            json = CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_ADD_TRACK, addaudiotrack2);
            ClientProxy.SendCommand(json);
            addvideotrack = new AddTrackContent(TrackType.Video, "Track1", false);
            json = CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_ADD_TRACK, addvideotrack);
            ClientProxy.SendCommand(json);
        }

        /// <summary>
        /// 准备就绪
        /// </summary>
        /// <param name="ready"></param>
        private void SetReady(bool ready = false)
        {
            // With preview off (text edit), only Play stays usable. StopEnable, FullScreenEnable
            // and VoiceEnable keep whatever values they had.
            if (!_IsPreviewFont)
            {
                PlayEnable = true;
                OnEnable = false;
                NextEnable = false;
                ProcessBarEnable = false;
                ReStartEnable = false;
                return;
            }
            PlayEnable = ready;
            OnEnable = ready;
            // Back is never enabled at frame 0, even when ready.
            if (PlayManager.CurrentFrameNo == 0)
            {
                OnEnable = false;
            }
            NextEnable = ready;
            StopEnable = ready;
            FullScreenEnable = ready;
            VoiceEnable = ready;
            ProcessBarEnable = ready;
            ReStartEnable = ready;
        }
        private void Play()
        {
            // Toggle by engine status. Playing pauses and offers the text under the paused frame
            // for editing. Paused or stopped resumes from the current frame and blanks the tracked
            // text ID, so the next pause reopens the editor even on the same text. Any other
            // status is only logged.
            switch (PlayManager.Status)
            {
                case PlayStatus.Playing:
                    PlayManager.Pause();
                    PauseTextEditEnabled(PlayManager.CurrentFrameNo, true);
                    break;
                case PlayStatus.Pause:
                    PlayManager.Play(PlayManager.CurrentFrameNo);
                    InitEditTextData();
                    break;
                case PlayStatus.Stopped:
                    PlayManager.Play(PlayManager.CurrentFrameNo);
                    InitEditTextData();
                    break;
                default:
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Warn, "Play command error");
                    break;
            }
            PlayEnable = true;
        }

        /// <summary>
        /// Text-edit context from AddMuItemInCanvas_Token. Item1 holds the timeline data searched
        /// on pause, Item2 the clip, Item3 the ID of the text being edited and Item4 the path of
        /// its PNG. It is null when no text edit is active.
        /// </summary>
        Tuple<OptManager, AddClipContent, string, string> editTextTuple;

        /// <summary>
        /// 初始化文本轮训内容
        /// </summary>
        private void InitEditTextData()
        {
            // Keeps the tuple but blanks Item3, so PauseTextEditEnabled treats any top text, even
            // the same one, as new.
            if (editTextTuple != null)
            {
                //编辑文本
                editTextTuple = Tuple.Create<OptManager, AddClipContent, string, string>(editTextTuple.Item1, editTextTuple.Item2, "", editTextTuple.Item4);
            }
        }

        /// <summary>
        /// 暂停时,是否开启可编辑的文本框
        /// </summary>
        /// <param name="currentPosition"></param>
        /// <param name="isPause"></param>
        private void PauseTextEditEnabled(int currentPosition, bool isPause = false)
        {
            if (editTextTuple != null)
            {
                try
                {
                    // Finds the first video clip whose Start to End range holds the frame, both
                    // ends inclusive. No clip, or a clip without effects, closes the editor.
                    var addClip = editTextTuple.Item1.OptData.Logs._videos.FirstOrDefault(t => t.Start <= currentPosition && t.End >= currentPosition);
                    if (addClip == null || addClip.EffectIds == null || addClip.EffectIds.Count == 0)
                    {
                        MessengerHelper.Send(TimeLineTokenType.CloseEditTextView_Token, false);
                        InitEditTextData();
                        return;
                    }
                    // In and Out are parsed as ints. A non-numeric value throws, and the catch
                    // below logs it as a warning.
                    var texts = addClip.EffectIds.Where(t => t.RawModel._Type == MaterialType.Text && int.Parse(t.In) <= currentPosition && int.Parse(t.Out) >= currentPosition);
                    if (texts == null || texts.Count() == 0)
                    {
                        MessengerHelper.Send(TimeLineTokenType.CloseEditTextView_Token, false);
                        InitEditTextData();
                        return;
                    }
                    //获取最上层的文字
                    var minTrackIndex = texts.Min(t => t.TrackIndex);
                    // The lowest TrackIndex counts as the top text; among equals the first in list
                    // order wins. If that text is the one already being edited, nothing is sent.
                    var topText = texts.FirstOrDefault(t => t.TrackIndex == minTrackIndex);
                    if (topText == null || topText.ID == editTextTuple.Item3)
                        return;
                    //按之前的规则读出文件路劲
                    string pngName = Path.GetFileNameWithoutExtension(editTextTuple.Item4);
                    // The new path reuses the old PNG's location with the top text's ID as its
                    // name. Example: dir/abc.png with ID xyz gives dir/xyz.png. Replace swaps
                    // every occurrence of the old name in the whole path, not only the file name.
                    string newPngPath = editTextTuple.Item4.Replace(pngName, topText.ID);
                    // If that PNG is not on disk, the tuple stays as it was and no message is
                    // sent.
                    if (File.Exists(newPngPath))
                    {
                        editTextTuple = Tuple.Create<OptManager, AddClipContent, string, string>(editTextTuple.Item1, addClip, topText.ID, newPngPath);
                        // Play can run on a worker task from StopCommandExecute, so the pause path
                        // sends through the application dispatcher.
                        if (isPause)
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                MessengerHelper.Send(TimeLineTokenType.AddMuItemInCanvas_Token, editTextTuple);
                            }));
                        else
                            MessengerHelper.Send(TimeLineTokenType.AddMuItemInCanvas_Token, editTextTuple);
                    }
                }
                catch (Exception ex)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Warn, "PauseTextEditEnabled fail", ex);
                }
            }
        }

        private void Replay()
        {
            // Replays from frame 0 at the size stored by InitiPlayManager; ResizePlayPanel does
            // not change _Width or _Height.
            PlayManager.RePlay(_Width, _Height, 0, false);
        }
        private void Setvolume()
        {
            // Example: a Soundvolume of 45 gives 0.45. IsSilence changes only when the engine
            // accepts the value; if SetVolume fails, it keeps its old state.
            volume = Convert.ToDouble(Soundvolume) / 100;
            bool result = PlayManager.SetVolume(volume);
            if (result && volume == 0)
            {
                IsSilence = true;
            }
            else if (result && volume > 0)
            {
                IsSilence = false;
            }
        }
        /// <summary>
        /// 初始化Command命令
        /// </summary>
        private void InitiaCommand()
        {
            try
            {
                // Each button command wraps one Execute method.
                PlayCommand = new CommandBase(PlayCommandExecute);
                StopCommand = new CommandBase(StopCommandExecute);
                ReStartCommand = new CommandBase(ReStartCommandExecute);
                OnCommand = new CommandBase(OnCommandExecute);
                NextCommand = new CommandBase(NextCommandExecute);
                VolumeCommand = new CommandBase(VolumeCommandExecute);
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        private void PlayManager_OnPlayProgressChanged(object sender, PlayProgressInfo e)
        {
            try
            {
                // TotalFrameNo is set to 100 before the check, so the engine's count is compared
                // with 100, not with the previous total. Example: a total of 250 replaces it,
                // while 0 or a negative count leaves 100.
                TotalFrameNo = 100;
                if (e.TotalFrameNo != 0 && TotalFrameNo != e.TotalFrameNo)
                {
                    if (e.TotalFrameNo > 0)
                    {
                        TotalFrameNo = e.TotalFrameNo;
                    }
                }
                string currentTime = e.CurrentTimeStr;
                string totalTimeStamp = e.TotalTimeStr;
                // An empty or zero current time disables Back.
                if (currentTime == "" || currentTime == "00:00:00.00")
                {
                    OnEnable = false;
                }
                else
                {
                    // Reads as (OnEnable || !IsPlaying) ? false : true, so Back becomes enabled
                    // only when it was disabled and playback is running; an enabled Back is
                    // switched off.
                    OnEnable = OnEnable || !IsPlaying ? false : true;
                }
                // A total of 00:00:00.01 is shown as zero, and the check below then forces the
                // current time to zero as well.
                if (totalTimeStamp == "00:00:00.01")
                {
                    totalTimeStamp = "00:00:00.00";
                }
                // Written to the field, not the property, so the Seek in RealTimePro's setter does
                // not run; the OnPropertyChanged at the end refreshes the slider.
                _RealTimePro = e.TotalFrameNo == 0 ? 0 : e.CurrentFrameNo;
                // Controls are enabled only once the engine reports a nonzero frame count.
                isBtnEnable = e.TotalFrameNo != 0 ? true : false;
                SetReady(isBtnEnable);

                var defultTime = "00:00:00.00";
                if (totalTimeStamp == defultTime && currentTime != defultTime)
                {
                    currentTime = defultTime;
                }

                if (string.IsNullOrEmpty(currentTime))
                {
                    currentTime = defultTime;
                }

                if (string.IsNullOrEmpty(totalTimeStamp))
                {
                    totalTimeStamp = defultTime;
                }

                // Empty engine strings were replaced with the zero time above, so the bound text
                // is never empty.
                CurrentTimeStr = currentTime;
                TotalTimeStr = totalTimeStamp;

                OnPropertyChanged("RealTimePro");
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        private void PlayManager_OnPlayStatusChanged(object sender, PlayStatus e)
        {
            switch (e)
            {
                case PlayStatus.Playing:
                    IsPlaying = true;
                    break;
                case PlayStatus.Stopped:
                case PlayStatus.Pause:
                    IsPlaying = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 初始化播放器管理
        /// </summary>
        /// <param name="Playhandle">句柄值</param>
        /// <param name="width">播放窗宽度</param>
        /// <param name="height">播放窗高度</param>
        public void InitiPlayManager(int Playhandle, int width, int height)
        {
            // Must run before anything touches PlayManager. It creates the engine wrapper on the
            // given window handle and subscribes both events. It then registers the wrapper as
            // IPlay, waits for the first replay and sets the controls, the volume and the
            // full-screen bound.
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("Main play handle:{0}", Playhandle));

            _Width = width;
            _Height = height;
            PlayManager = new PlayManager(ClientProxy, Playhandle, _Width, _Height, "atsc_450p_25");
            //订阅进度条事件
            PlayManager.OnPlayProgressChanged += PlayManager_OnPlayProgressChanged;
            PlayManager.OnPlayStatusChanged += PlayManager_OnPlayStatusChanged;
            SingletonBase<AppContextManager>.Instance.RegisterService<IPlay>(PlayManager);
            Task.Factory.StartNew(() =>
            {
                Replay();
            }).Wait(1000);
            SetReady(isBtnEnable);
            // Soundvolume starts at 0, so this change goes through Setvolume and sends 1.0 to the
            // engine.
            Soundvolume = 100;
            //设置全屏视频
            SendFullScreenBound();
        }

        /// <summary>
        /// 调整播放区域大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ResizePlayPanel(int width, int height)
        {
            // Nothing happens before InitiPlayManager. The size is stored on PlayManager even when
            // the client is closed; only the resize call is skipped then, and otherwise it runs on
            // a worker task.
            if (PlayManager != null)
            {
                PlayManager.PlayWidth = width;
                PlayManager.PlayHeight = height;
                if(ClientProxy.IsClosed)
                {
                    return;
                }
                Task.Run(() =>
                {
                    PlayManager.ResizeWin(width, height);
                });
            }
        }

        public void SaveEditFont()
        {
            try
            {
                // In edit mode the save goes through closing the editor. Otherwise
                // RenameHtml_Token is sent directly, and the constructor's handler turns it into
                // FullScreen_Token true.
                if (IsEditFont)
                {
                    //触发复制文本事件
                    MessengerHelper.Send(TimeLineTokenType.CloseEditTextView_Token, false);
                }
                else
                {
                    //不是编辑文本这直接触发命令
                    Messenger.Default.Send<bool?>(true, TimeLineTokenType.RenameHtml_Token);
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 设置默认的大小
        /// </summary>
        private void SetDefaultFullScreenBound()
        {
            SendFullScreenBoundCommand(1280, 720);
        }

        /// <summary>
        /// 发送当前屏幕大小
        /// </summary>
        private void SendFullScreenBound()
        {
            var bound = ScreenUtil.GetScreenMaxBound();
            SendFullScreenBoundCommand(bound.Width, bound.Height);
        }

        private void SendFullScreenBoundCommand(int width, int height)
        {
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, $"full screen bound width:{width} height:{height}");
            var bound = new FullScreenBound() { Width = width, Height = height };
            var json = CommandBuilder.BuildCommand(MovieCommand.PLAYER_FULLSCREEN_SET_BOUND, bound);
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "start send full screen bound command. " + json);
            // The JSON is passed in as task state and PlayControl runs on a worker task. Only
            // success or failure is logged, and empty JSON is not sent.
            Task.Factory.StartNew((_json) =>
            {
                var jsonTemp = _json.ToString();
                if (!string.IsNullOrEmpty(jsonTemp))
                {
                    var result = ClientProxy.PlayControl(jsonTemp) ? "success" : "fail";
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "full screen bound command " + result);
                }
            }, json);
        }
        #endregion
    }
}
