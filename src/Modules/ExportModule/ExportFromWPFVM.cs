/*
 * View-model for the export dialog. It pauses the shared player and rewinds it for preview, then
 * lets the user pick a platform, format, decoder and resolution from the export configuration
 * before the timeline is rendered to a file. LoadExportConfig adds hardware decoder entries to the
 * XML config. Platform and format selection then fill PlatFormTypeItem, VideoDecoderItem and
 * AudioDecoder, and refresh the size estimate and output path. ExportProcessAsync turns those
 * selections into an export request and drives a separate export service on a background task,
 * polling its frame position until done or cancelled. Player and client calls go to the instances
 * passed in or, failing that, the ones PlayerMainVM holds; Closed unhooks player events and
 * restores the display and playhead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Win32;
using WelteTra.AppStart;
using WelteTra.Components;
using WelteTra.DialogViews;
using WelteTra.Modules.PlayerMainModel;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Base;
using MovieMaker.Common.Configs;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Utls;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MovieMaker.Models.Base;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.FullScreen;
using static MovieMaker.Bll.Services.FileOpration;
using System.Windows.Input;
using System.Text;

namespace WelteTra.Modules.ExportModule
{
    /// <summary>
    /// Properties raise change notifications through SetProperty, and several setters also run the
    /// selection and naming logic further down, so assigning them has side effects.
    /// </summary>
    public class ExportFromWPFVM : MovieMaker.Common.Base.ViewModelBase
    {
        #region -internal Value-
        /// <summary>
        /// One source per export run, replaced in ExportProcessAsync and cancelled by ExecuteCancel
        /// or by the next export start. Cancelling it makes the pending waits inside the export
        /// task throw, which sends the run into its failure path.
        /// </summary>
        CancellationTokenSource cancellationSource;
        /// <summary>
        /// Playhead frame captured at construction, before the seek to 0; Closed and
        /// ResetDisplay(false, ...) return the player to it.
        /// </summary>
        int main_CurrentFrameNo;
        /// <summary>
        /// Timeline length in whole seconds parsed from TotalTimeStr; CalcExportSize multiplies the
        /// combined bitrate by it.
        /// </summary>
        double seconds;
        /// <summary>
        /// Player being previewed; set from PlayerMainVM in the private constructor and replaced by
        /// the constructor argument when one is given.
        /// </summary>
        public IPlay PlayManager;
        /// <summary>
        /// May be null; most methods then fall back to PlayerMainVM.ClientProxy, but
        /// SendFullScreenBoundCommand uses this field directly.
        /// </summary>
        public IMovieMakerClient ClientProxy;
        #endregion

        #region Public Property
        /// <summary>
        /// Loaded once from XML in the private constructor, then extended with hardware decoder
        /// entries; every later lookup reads from it.
        /// </summary>
        public ExportConfig ExportConfig { get; private set; }

        /// <summary>
        /// Bitrate entry for the current decoder, resolution and default quality; null when no
        /// chain of defaults matches, in which case CalcExportSize counts its bitrate as 0.
        /// </summary>
        public ExportConfigDecoderItem VideoDecoderItem { get; private set; }

        /// <summary>
        /// Default bitrate of the audio decoder's normal level; it feeds only the size estimate,
        /// while ExportProcessAsync reads the level again itself.
        /// </summary>
        public ExportConfigDecoderItem AudioDecoderItem { get; private set; }

        /// <summary>
        /// Audio decoder named by the current type item; null means the export request carries no
        /// audio section.
        /// </summary>
        public ExportConfigAudioDecoder AudioDecoder { get; private set; }
        /// <summary>
        /// First item of the selected format type. It may be rewritten to point at a hardware
        /// decoder, or at the resolution and decoder chosen in the settings dialog;
        /// ExportProcessAsync reads encoder, size and frame rate from it.
        /// </summary>
        public TypeItem PlatFormTypeItem { get; private set; }


        /// <summary>
        /// Base file name without extension; changing it rebuilds ExportFullName in the current
        /// folder.
        /// </summary>
        string exportName = "My Movie";
        public string ExportName
        {
            get { return exportName; }
            set
            {
                if (SetProperty(ref exportName, value))
                {
                    // SetProperty returns false for an unchanged value, so assigning the same name
                    // leaves a hand-picked ExportFullName untouched.
                    CombineExportFullName();
                }
            }
        }

        string exportFullName;
        public string ExportFullName
        {
            get { return exportFullName; }
            set { SetProperty(ref exportFullName, value); }
        }

        string exportResolution;
        public string ExportResolution
        {
            get { return exportResolution; }
            set { SetProperty(ref exportResolution, value); }
        }


        string exportDuration;
        public string ExportDuration
        {
            get { return exportDuration; }
            set { SetProperty(ref exportDuration, value); }
        }

        /// <summary>
        /// Estimated output size from CalcExportSize, rounded to two decimals; 0 until a format
        /// with bitrates has been selected.
        /// </summary>
        double exportSize = 0;
        public double ExportSize
        {
            get { return exportSize; }
            set { SetProperty(ref exportSize, value); }
        }

        bool isExporting = false;
        /// <summary>
        /// True while the background export task runs; CanExecute reads it to lock the file and
        /// settings commands, and ExecuteCancel prompts only when it is set.
        /// </summary>
        public bool IsExporting
        {
            get { return isExporting; }
            set { SetProperty(ref isExporting, value); }
        }

        /// <summary>
        /// False for the GIF and MP3 formats, true otherwise; set in SelectionPlatformType.
        /// </summary>
        bool isSetting = false;
        public bool IsSetting
        {
            get { return isSetting; }
            set { SetProperty(ref isSetting, value); }
        }

        /// <summary>
        /// Elapsed time as hh:mm:ss since the export task started, advanced by the user timer.
        /// </summary>
        string exportUsedTime;
        public string ExportUsedTime
        {
            get { return exportUsedTime; }
            set { SetProperty(ref exportUsedTime, value); }
        }

        /// <summary>
        /// Export progress from 0 to 100, written from the export task; polling never reports below
        /// 2, and completion sets 100.
        /// </summary>
        double exportProgressPercentage = 0;
        public double ExportProgressPercentage
        {
            get { return exportProgressPercentage; }
            set { SetProperty(ref exportProgressPercentage, value); }
        }

        /// <summary>
        /// The PC and device flags each select a config platform when set to true; the constructor
        /// sets the PC flag.
        /// </summary>
        bool isExportPCPlatform;
        public bool IsExportPCPlatform
        {
            get { return isExportPCPlatform; }
            set
            {
                if (SetProperty(ref isExportPCPlatform, value))
                {
                    // Only a change to true reloads the config; setting either flag to false
                    // triggers nothing.
                    if (value)
                        ReferchConfigWhenChangePlatform("pc");
                }
            }
        }

        bool isExportDevicePlatform;
        public bool IsExportDevicePlatform
        {
            get { return isExportDevicePlatform; }
            set
            {
                if (SetProperty(ref isExportDevicePlatform, value))
                {
                    if (value)
                        ReferchConfigWhenChangePlatform("device");
                }
            }
        }

        string currentTimeStr;
        public string CurrentTimeStr
        {
            get { return currentTimeStr; }
            set { SetProperty(ref currentTimeStr, value); }
        }

        /// <summary>
        /// Preview progress in whole percent, 0 to 100, from the player's frame counters; reset to
        /// 0 when playback finishes.
        /// </summary>
        int realTimePro = 0;
        public int RealTimePro
        {
            get { return realTimePro; }
            set { SetProperty(ref realTimePro, value); }
        }

        bool isPlaying = false;
        public bool IsPlaying
        {
            get { return isPlaying; }
            set { SetProperty(ref isPlaying, value); }
        }

        /// <summary>
        /// False for GIF, which has no size estimate; true once CalcExportSize computes a size.
        /// </summary>
        bool isShowSize;
        public bool IsShowSize
        {
            get { return isShowSize; }
            set { SetProperty(ref isShowSize, value); }
        }

        /// <summary>
        /// Platform entry from the config, found by name in ReferchConfigWhenChangePlatform.
        /// </summary>
        ExportConfigPlatform selectedPlatformInfo;

        public ExportConfigPlatform SelectedPlatformInfo
        {
            get { return selectedPlatformInfo; }
            set { SetProperty(ref selectedPlatformInfo, value); }
        }

        ExportConfigPlatformType selectedFormatType;
        public ExportConfigPlatformType SelectedFormatType
        {
            get { return selectedFormatType; }
            set
            {
                // The refresh runs only for a real change to a non-null type. Clearing the
                // selection, as happens when a platform has no default type, leaves the previous
                // decoder and size values as they were.
                if (SetProperty(ref selectedFormatType, value) && selectedFormatType != null)
                {
                    SelectionPlatformType();
                }
            }
        }

        /// <summary>
        /// Cleared at the start of ExportProcessAsync and set again in its finally block or after a
        /// setup failure.
        /// </summary>
        bool isExportEnabled = true;
        public bool IsExportEnabled
        {
            get { return isExportEnabled; }
            set { SetProperty(ref isExportEnabled, value); }
        }

        public ICommand CancelCommand { get; private set; }

        public ICommand OpenFilePathCommand { get; private set; }
        public ICommand OpenSettingsCommand { get; private set; }
        public ICommand PlayCommand { get; private set; }
        public ICommand StopCommand { get; private set; }

        #endregion

        /// <summary>
        /// The commands and ExportConfig must exist before the public constructor selects the PC
        /// platform, because that selection reads the config.
        /// </summary>
        private ExportFromWPFVM()
        {
            this.InitialCommands();
            LoadExportConfig();
            this.PlayManager = PlayerMainVM.PlayManager;
        }
        /// <summary>
        /// Remembers the current frame, then pauses and seeks to 0 for preview, so Closed can
        /// return to that frame. The duration must be parsed into seconds before IsExportPCPlatform
        /// is set, because that assignment runs the whole selection chain ending in CalcExportSize.
        /// Any exception is logged and leaves the view-model partly initialised.
        /// </summary>
        public ExportFromWPFVM(IPlay contentPlayer, IMovieMakerClient mClient) : this()
        {
            try
            {
                if (contentPlayer != null)
                {
                    PlayManager = contentPlayer;
                }

                main_CurrentFrameNo = PlayManager.CurrentFrameNo;
                this.ClientProxy = mClient;
                PlayManager.Pause();

                PlayManager.Seek(0, MovieCommand.TIMELINE_SEEK);
                // Drops the fractional part: 00:01:30.25 becomes 00:01:30, which the next lines
                // parse as 0 h, 1 min and 30 s, giving 90 seconds.
                ExportDuration = PlayManager.TotalTimeStr.Split('.')[0];
                CurrentTimeStr = PlayManager.CurrentTimeStr.Split('.')[0];
                string[] timeParts = ExportDuration.Split(':');
                this.seconds = (new TimeSpan(Convert.ToInt32(timeParts[0]), Convert.ToInt32(timeParts[1]), Convert.ToInt32(timeParts[2]))).TotalSeconds;
                PlayManager.OnPlayProgressChanged += PlayManager_OnPlayProgressChanged;
                PlayManager.OnPlayStatusChanged += PlayManager_OnPlayStatusChanged;

                IsExportPCPlatform = true;

                // The full-screen bound is sent only when an explicit client was given, since
                // SendFullScreenBoundCommand has no fallback client.
                if (this.ClientProxy != null)
                {
                    SendFullScreenBound();
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region -Internal Method-

        /// <summary>
        /// The file-path and settings commands share CanExecute, so they are unavailable during an
        /// export; cancel, play and stop have no such condition.
        /// </summary>
        private void InitialCommands()
        {
            CancelCommand = new CommandBase(ExecuteCancel);
            OpenFilePathCommand = new CommandBase(ExecuteOpenFilePath, CanExecute);
            OpenSettingsCommand = new CommandBase(ExecuteOpenSettings, CanExecute);
            PlayCommand = new CommandBase(ExecutePlay);
            StopCommand = new CommandBase(ExecuteStop);
        }

        /// <summary>
        /// For each enabled hardware acceleration entry whose DecoderName matches a configured
        /// decoder, appends a hardware decoder entry named after the acceleration entry. The entry
        /// points back to the software decoder through DecodeAccelName and carries at most that
        /// decoder's first three resolutions. Only the first entry added is marked default.
        /// GetDecoder and SelectionPlatformType find these entries through DecodeAccelName. Errors
        /// are logged and leave whatever entries were added so far.
        /// </summary>
        private void LoadExportConfig()
        {
            try
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "Begin LoadExportConfig");
                this.ExportConfig = XMLHelper.GetExportConfig();
                HwaccelAbility decodeAccelInfo = SingletonBase<AppContextManager>.Instance.DecodeAccelInfo;
                if (decodeAccelInfo != null)
                {
                    bool isdefault = true;
                    decodeAccelInfo.ToList().ForEach(t =>
                    {
                        if (t.IsEnable)
                        {
                            var hardWare = ExportConfig.VideoDecoders.FirstOrDefault(v => v.Name == t.DecoderName);
                            if (hardWare != null)
                            {
                                // Caps the copy at three resolutions: a decoder with five
                                // configured gives its first three, one with two gives both.
                                int length = 3;
                                if (hardWare.Resolutions.Count < length)
                                    length = hardWare.Resolutions.Count;
                                VideoDecoderResolution[] resolutions = new VideoDecoderResolution[length];
                                try
                                {
                                    Array.Copy(hardWare.Resolutions.ToArray(), resolutions, length);
                                }
                                catch (Exception)
                                {
                                    //ignore
                                }
                                var videoDecoderItem = new ExportConfigVideoDecoder
                                {
                                    Name = t.Name,
                                    DecodeAccelName = hardWare.Name,
                                    Resolutions = resolutions.ToList(),
                                    IsHWDecode = true,
                                    IsDefault = isdefault
                                };
                                ExportConfig.VideoDecoders.Add(videoDecoderItem);

                                isdefault = false;
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Acts only during an export and after the user confirms. Cancelling the token makes the
        /// export task's waits throw, so its catch block sends the stop command and its finally
        /// block removes the partial file.
        /// </summary>
        private void ExecuteCancel(object parameter)
        {
            try
            {
                if (IsExporting)
                {
                    if (SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                    {
                        Buttons = ButtonType.OK_CANCEL,
                        DialogMessage = "Export is incomplete. Do you want to abort?"
                    }) == true)
                    {
                        IsExporting = false;
                        StopUserTimer();
                        if (cancellationSource != null)
                            cancellationSource.Cancel();
                    }

                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// Opens a save dialog in the current output folder, filtered to the selected format's
        /// extension and pre-filled with the export name. A path of 248 or more characters, or a
        /// name over 100 characters, is rejected with a message and nothing changes. An empty
        /// result, as from a cancelled dialog, also changes nothing.
        /// </summary>
        private void ExecuteOpenFilePath(object parameter)
        {
            try
            {
                string fileFilter = string.Format("Media File(*.{0})|*.{0}", SelectedFormatType.Format);
                var newSaveFileName = FileOpration.SaveFileByCommDialog(Path.GetDirectoryName(exportFullName), fileFilter, "", exportName, null);
                if (!string.IsNullOrWhiteSpace(newSaveFileName))
                {
                    if (newSaveFileName.Length >=
                        248)
                    {
                        var tips = "The specified path, file name, or both are too long. The fully qualified file name must be less than 260 characters, and the directory name must be less than 248 characters.";
                        SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                        {
                            Buttons = ButtonType.OK,
                            DialogMessage = tips
                        });
                        return;
                    }

                    var fn = Path.GetFileNameWithoutExtension(newSaveFileName);
                    if (fn?.Length > 100)
                    {
                        var tips = "The specified path, file name, or both are too long. The fully qualified file name must be less than 100 characters.";
                        SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                        {
                            Buttons = ButtonType.OK,
                            DialogMessage = tips
                        });
                        return;
                    }

                    // ExportFullName is set first so that the ExportName change below recombines
                    // it from the chosen folder, forcing the extension back to the selected
                    // format; if the name is unchanged, the chosen path stays as typed.
                    ExportFullName = newSaveFileName;
                    ExportName = fn;
                }
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "choose Save File Path:" + ExportFullName);
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        bool CanExecute(object parameter)
        {
            return !IsExporting;
        }

        /// <summary>
        /// Builds the decoder list for the settings dialog. Items of the selected format type are
        /// grouped by decoder name, and each group is matched to configured decoders by Name or
        /// DecodeAccelName, so hardware entries join their software decoder's group. Each match is
        /// copied with only the resolutions that group's items name, without duplicates and in item
        /// order. A decoder whose Name is already in the list is skipped, so the first group that
        /// produces it wins.
        /// </summary>
        List<ExportConfigVideoDecoder> GetDecoder()
        {
            List<ExportConfigVideoDecoder> list = new List<ExportConfigVideoDecoder>();
            foreach (var item in selectedFormatType.Items.GroupBy(t => t.VideoDecoder))
            {
                var decoders = this.ExportConfig.VideoDecoders.Where(t => t.Name == item.Key || t.DecodeAccelName == item.Key).ToList();
                if (decoders != null && decoders.Count > 0)
                {
                    foreach (var decoder in decoders)
                    {
                        var resolutions = new List<VideoDecoderResolution>();
                        foreach (TypeItem typeItem in item)
                        {
                            var resolution = decoder.Resolutions.FirstOrDefault(t => t.value == typeItem.Resolution);
                            if (resolution != null && !resolutions.Any(t => t.value == resolution.value))
                            {
                                resolutions.Add(resolution);
                            }
                        }
                        ExportConfigVideoDecoder videoDecoderItem = new ExportConfigVideoDecoder
                        {
                            DecodeAccelName = decoder.DecodeAccelName,
                            IsHWDecode = decoder.IsHWDecode,
                            Name = decoder.Name,
                            Resolutions = resolutions,
                            IsDefault = decoder.IsDefault
                        };

                        if (!list.Any(t => t.Name == videoDecoderItem.Name))
                        {
                            list.Add(videoDecoderItem);
                        }
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Shows the settings dialog modally. On OK, the chosen bitrate item replaces
        /// VideoDecoderItem, and PlatFormTypeItem is rebuilt as a new object with the chosen
        /// resolution and decoder while keeping audio, frame rate and level; the size is then
        /// estimated again. The dialog view-model is disposed whether or not the user confirmed.
        /// </summary>
        private void ExecuteOpenSettings(object parameter)
        {
            try
            {
                var vm = new ExportSettingVM(GetDecoder(), PlatFormTypeItem, VideoDecoderItem);
                SettingsView settingsView = new SettingsView(vm);
                if (settingsView.ShowDialog().Value == true)
                {
                    this.VideoDecoderItem = vm.SelectedDecoderBit;
                    this.PlatFormTypeItem = new TypeItem
                    {
                        AudioDecoder = PlatFormTypeItem.AudioDecoder,
                        FameRate = PlatFormTypeItem.FameRate,
                        Level = PlatFormTypeItem.Level,
                        Resolution = vm.SelectedResolution?.value,
                        VideoDecoder = vm.SelectedVideoDecoder?.Name
                    };
                    ExportResolution = PlatFormTypeItem.Resolution;

                    CalcExportSize();
                }

                vm.Dispose();
                vm = null;
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// Starts the consumer, then plays; PlayManager_OnPlayStatusChanged stops the consumer
        /// again when playback finishes.
        /// </summary>
        private void ExecutePlay(object parameter)
        {
            try
            {
                this.IsPlaying = true;
                StartConsumer();
                this.PlayManager.Play(0);
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// Only pauses; the consumer is not stopped here.
        /// </summary>
        private void ExecuteStop(object parameter)
        {
            try
            {
                this.IsPlaying = false;
                this.PlayManager.Pause();
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Looks up the platform by its config Name ("pc" or "device") and selects its type marked
        /// IsDefault, which runs SelectionPlatformType through the SelectedFormatType setter. An
        /// empty name or an unknown platform throws inside the try and is only logged. A platform
        /// with no default type leaves SelectedFormatType null and refreshes nothing else.
        /// </summary>
        private void ReferchConfigWhenChangePlatform(string platformType)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(platformType))
                {
                    throw new ArgumentNullException("platformType");
                }
                SelectedPlatformInfo = ExportConfig.Platforms.FirstOrDefault(t => t.Name == platformType);
                if (SelectedPlatformInfo == null)
                {
                    throw new ArgumentException("platformType");
                }
                SelectedFormatType = SelectedPlatformInfo.Types.FirstOrDefault(t => t.IsDefault == true);

            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Recomputes every value that depends on the format type, in this order: the first type
        /// item, whether settings are offered, the decoder (a hardware one if any matches), the
        /// default video bitrate, the audio decoder and its default bitrate, then the size estimate
        /// and output path. CalcExportSize and CombineExportFullName come last because they read
        /// the values set before them.
        /// </summary>
        private void SelectionPlatformType()
        {
            try
            {
                this.PlatFormTypeItem = SelectedFormatType.Items.FirstOrDefault();

                if (SelectedFormatType.Name == "GIF" || SelectedFormatType.Name == "MP3")
                {
                    IsSetting = false;
                }
                else
                {
                    IsSetting = true;
                }

                var matchDecoders = this.ExportConfig.VideoDecoders.Where(t => t.Name == PlatFormTypeItem.VideoDecoder || t.DecodeAccelName == PlatFormTypeItem.VideoDecoder);
                var decoderItem = matchDecoders.FirstOrDefault();

                // When a hardware decoder matches, the item is copied with VideoDecoder set to the
                // hardware entry's Name, so the export request names the hardware encoder; the
                // config item itself is not modified.
                if (matchDecoders.Any(t => t.IsHWDecode))
                {
                    decoderItem = matchDecoders.FirstOrDefault(t => t.IsHWDecode == true);
                    PlatFormTypeItem = new TypeItem
                    {
                        AudioDecoder = PlatFormTypeItem.AudioDecoder,
                        FameRate = PlatFormTypeItem.FameRate,
                        Level = PlatFormTypeItem.Level,
                        Resolution = PlatFormTypeItem.Resolution,
                        VideoDecoder = decoderItem.Name
                    };
                }

                ExportResolution = PlatFormTypeItem.Resolution;
                // Walks from resolution to default quality to default bitrate; any missing link
                // yields null rather than throwing.
                VideoDecoderItem = decoderItem?.Resolutions.FirstOrDefault(t => t.value == PlatFormTypeItem.Resolution)?.Qualities.FirstOrDefault(t => t.IsDefault == true)?.Items.FirstOrDefault(t => t.IsDefault == true);

                AudioDecoder = this.ExportConfig.AudioDecoders.FirstOrDefault(t => t.Name == PlatFormTypeItem.AudioDecoder);
                // Uses the shared level name, so the estimate matches the audio bitrate that
                // ExportProcessAsync sends.
                AudioDecoderItem = AudioDecoder?.Levels.FirstOrDefault(t => t.Name == defaultAudioDecoderLevel)?.Bitrates.FirstOrDefault(t => t.IsDefault == true);
                CalcExportSize();
                CombineExportFullName();
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Level name shared by the size estimate and the export request.
        /// </summary>
        private string defaultAudioDecoderLevel = "normal";
        /// <summary>
        /// Estimates size as (video + audio bitrate) × seconds / 8 / 1024, rounded to two decimals.
        /// Example: 2000 and 128 over 90 seconds give 2128 × 90 = 191520, then /8 = 23940, then
        /// /1024 ≈ 23.38. GIF skips the estimate and hides the size; a null bitrate item counts as
        /// 0.
        /// </summary>
        private void CalcExportSize()
        {
            try
            {
                if (SelectedFormatType.Name == "GIF")
                {
                    IsShowSize = false;
                    return;
                }
                var v = Convert.ToDouble(VideoDecoderItem?.BitRate);
                var a = Convert.ToDouble(AudioDecoderItem?.BitRate);
                var s = v + a;
                ExportSize = Math.Round(((s * seconds) / 8 / 1024), 2);
                IsShowSize = true;
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// Takes the folder of the current ExportFullName or, on first use, a fixed output folder
        /// under the user's Personal folder, and creates it if needed. It then joins the folder
        /// with the export name and the selected format's extension, e.g. &lt;folder&gt;\My
        /// Movie.&lt;Format&gt;. With no format type selected the access throws, is logged, and the
        /// name stays as it was.
        /// </summary>
        private void CombineExportFullName()
        {
            try
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SolreVio MovieMaker", "output");
                if (!string.IsNullOrEmpty(ExportFullName))
                {
                    folder = Path.GetDirectoryName(ExportFullName);
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                ExportFullName = string.Format("{0}{1}{2}.{3}", folder, Path.DirectorySeparatorChar, exportName, SelectedFormatType.Format);
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// On FINISH, resets preview progress and stops the consumer that ExecutePlay started;
        /// other statuses are ignored.
        /// </summary>
        private void PlayManager_OnPlayStatusChanged(object sender, MovieMaker.Models.Model.EnumType.PlayStatus e)
        {
            if (e == MovieMaker.Models.Model.EnumType.PlayStatus.FINISH)
            {
                RealTimePro = 0;
                this.IsPlaying = false;
                StopConsumer();

            }
        }

        /// <summary>
        /// Updates the preview time label and percentage from the player's frame counters. When
        /// TotalFrameNo is 0, only the time label is updated, which avoids dividing by zero.
        /// </summary>
        private void PlayManager_OnPlayProgressChanged(object sender, MovieMaker.Models.Model.PlayProgressInfo e)
        {
            try
            {
                var current = e.CurrentTimeStr;
                var total = e.TotalTimeStr;
                current = e.CurrentTimeStr.Split('.')[0];
                if (total == "00:00:00.01")
                {
                    total = "00:00:00.00";
                }
                if (total == "" && current == "")
                {
                    return;
                }
                if (e.TotalFrameNo == 0)
                {
                    CurrentTimeStr = string.Format("{0}", current);
                    return;
                }
                // Adding 0.5 before truncating rounds to the nearest percent: frame 37 of 120
                // gives 30.83 + 0.5 = 31.33, cast to 31; the next lines clamp the result to
                // 0..100.
                var percent = (int)((e.CurrentFrameNo / (e.TotalFrameNo * 1.0)) * 100 + 0.5);
                percent = percent > 100 ? 100 : percent;
                percent = percent < 0 ? 0 : percent;
                RealTimePro = percent;
                CurrentTimeStr = string.Format("{0}", current);
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }


        /// <summary>
        /// 进入全屏重设置predisplay
        /// </summary>
        public void ResetDisplay(bool powerSwith, int playHandle)
        {
            try
            {
                // Entering full screen starts at position 0; leaving it passes the frame saved at
                // construction, so the main display resumes there. Window size and profile are
                // fixed here, while the other overload takes the size from the caller.
                var position = 0;
                if (!powerSwith)
                {
                    position = main_CurrentFrameNo;
                }
                var json = new FullScreenInstruction
                {
                    FullScreen = powerSwith,
                    Profile = "atsc_450p_25",
                    WindowID = playHandle,
                    Width = 1280,
                    Height = 720,
                    Position = position

                };

                // Sent through this dialog's client or, when none was given, the main player's
                // client; the boolean result is only logged.
                var jsonstr = CommandBuilder.BuildCommand(MovieCommand.RESET_DISPLAY, json);
                bool rs = false;
                if (ClientProxy == null)
                {
                    rs = PlayerMainVM.ClientProxy.PlayControl(jsonstr);
                }
                else
                {
                    rs = ClientProxy.PlayControl(jsonstr);
                }
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("reset display {0}.", rs));
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }

        }

        /// <summary>
        /// Same command as the first overload but with caller-supplied width and height; the result
        /// is neither checked nor logged.
        /// </summary>
        public void ResetDisplay(bool powerSwith, int playHandle, int width, int heigth)
        {
            try
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, string.Format("Export form handle:{0}", playHandle));
                var position = 0;
                if (!powerSwith)
                {
                    position = main_CurrentFrameNo;
                }
                var json = new FullScreenInstruction
                {
                    FullScreen = powerSwith,
                    Profile = "atsc_450p_25",
                    WindowID = playHandle,
                    Width = width,
                    Height = heigth,
                    Position = position
                };

                var jsonstr = CommandBuilder.BuildCommand(MovieCommand.RESET_DISPLAY, json);
                if (ClientProxy == null)
                {
                    PlayerMainVM.ClientProxy.PlayControl(jsonstr);
                }
                else
                {
                    ClientProxy.PlayControl(jsonstr);
                }
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }

        }

        /// <summary>
        /// 导出操作
        /// </summary>
        public Task<bool> ExportProcessAsync(Action<string> actionMessage)
        {
            // Builds the export request on the calling thread and returns a task that drives the
            // export service. The task yields true after completion and false after any failure or
            // cancellation, while a failure during building returns an already completed false
            // task. actionMessage receives user-facing error text and may be null. Before
            // building, export is disabled, the elapsed-time timer is reset and any earlier run's
            // token is cancelled.
            IsExportEnabled = false;
            StopUserTimer();
            try
            {
                if (cancellationSource != null && !cancellationSource.IsCancellationRequested)
                    cancellationSource.Cancel();
            }
            catch (Exception)
            {
            }

            try
            {
                ExportProgressPercentage = 0;
                // The settings view-model is created here only to turn the current decoder and
                // bitrate into a quality level name.
                ExportSettingVM vm = new ExportSettingVM(GetDecoder(), PlatFormTypeItem, VideoDecoderItem);
                var exportMovieContent = new ExportMovieContent();
                exportMovieContent.FileName = ExportFullName;
                exportMovieContent.QulityLevel = vm.GetQualityName();
                // Without an audio decoder, the request carries no audio section. If the normal
                // level is missing, First throws and the outer catch turns that into a false
                // result.
                if (AudioDecoder != null)
                {
                    // The level the size estimate uses (defaultAudioDecoderLevel).
                    var level = AudioDecoder.Levels.First(t => t.Name == defaultAudioDecoderLevel);
                    exportMovieContent.Audio = new AudioContent
                    {
                        Channel = level.Channels.FirstOrDefault(t => t.IsDefault == true).Channel,
                        Encoder = AudioDecoder.Name,
                        SampleRate = level.Samplerates.FirstOrDefault(t => t.IsDefault == true).SmpRate,
                        BitRate = level.Bitrates.FirstOrDefault(t => t.IsDefault == true).BitRate.ToString()
                    };
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "Export Audio Encoder:" + exportMovieContent.Audio.Encoder
                        + "  BitRate:" + exportMovieContent.Audio.BitRate);
                }
                else
                {
                    exportMovieContent.Audio = null;
                }

                // Resolution is split on 'x', so 1920x1080 gives width 1920 and height 1080; a
                // value without 'x' leaves the height empty.
                var sizeParts = PlatFormTypeItem.Resolution.Split('x');
                exportMovieContent.Video = new VideoContent()
                {
                    Encoder = PlatFormTypeItem.VideoDecoder,
                    Width = sizeParts[0],
                    Height = sizeParts.Length < 2 ? "" : sizeParts[1],
                    FrameRate = PlatFormTypeItem.FameRate,
                    BitRate = VideoDecoderItem == null ? "" : VideoDecoderItem.BitRate.ToString()
                };
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "Export Video Encoder:" + exportMovieContent.Video.Encoder + " Width:" + exportMovieContent.Video.Width
                  + " Height:" + exportMovieContent.Video.Height + "  BitRate:" + exportMovieContent.Video.BitRate);

                // New source for this run; ExecuteCancel and the next ExportProcessAsync call
                // cancel through it.
                cancellationSource = new CancellationTokenSource();
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "start export.");

                // Each step below follows one pattern. The blocking client call runs in Task.Run
                // and is waited on with the token, so cancelling ends the wait at once, though the
                // call itself is not interrupted. The token is then checked before the next step.
                return Task.Factory.StartNew(() =>
                {
                    this.IsExporting = true;
                    StartUserTimer();
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "user time timer run.");
                    bool exception = false;
                    try
                    {
                        var token = cancellationSource.Token;
                        // The export service renders the timeline XML saved by the player client;
                        // an empty path cancels the run, and the check that follows turns that
                        // into an exception.
                        exportMovieContent.XmlFile = SaveMLTCache();
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "export save mlt xml file.");
                        if (string.IsNullOrEmpty(exportMovieContent.XmlFile))
                        {
                            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "export save mlt xml file fail.");
                            actionMessage?.Invoke("Export error.");
                            cancellationSource.Cancel();
                        }
                        token.ThrowIfCancellationRequested();
                        bool status = false;
                        var task = Task.Run(() =>
                        {
                            // Opens the separate export connection on the local machine at a fixed
                            // port; a false status cancels the run just below.
                            status = MovieMakerClient.ExportContext.OpenNew("127.0.0.1", 9100);
                        }, token);

                        task.Wait(token);

                        if (task.IsCompleted)
                        {
                            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "create export service " + (status ? "success" : "fail") + ".");
                            token.ThrowIfCancellationRequested();
                            if (!status)
                            {
                                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Warn, "startup export service fail.");
                                actionMessage?.Invoke("Export error.");
                                cancellationSource.Cancel();
                            }
                        }
                        // Points the export service's log output at the cache folder; a failure is
                        // only logged and does not stop the export.
                        var logpath = new LOGDirectoryContent
                        {
                            LogPath = PathUtils.CachePath
                        };

                        var jsonLog = CommandBuilder.BuildCommand(MovieCommand.LOG_DIRECTORY, logpath);
                        var isOK = false;
                        Task.Run(() =>
                        {
                            isOK = MovieMakerClient.ExportContext.SendCommand(jsonLog);
                        }, token).Wait(token);

                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "set export server log path " + (isOK ? "success" : "fail") + " : " + jsonLog);

                        token.ThrowIfCancellationRequested();
                        // Opens the movie in the export service without a window (window 0, size
                        // 0×0) and with the same cache path; the result is logged but not checked.
                        var openMovieContent = new OpenMovieContent
                        {
                            Profile = "atsc_450p_25",
                            WindowID = 0,
                            Width = 0,
                            Height = 0,
                            CachePath = PathUtils.CachePath
                        };
                        var json = CommandBuilder.BuildCommand(MovieCommand.OPEN_MOVIE, openMovieContent);
                        bool rs = false;
                        Task.Run(() =>
                        {
                            rs = MovieMakerClient.ExportContext.CreateService(json);
                        }, token).Wait(token);

                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "open movie " + (rs ? "success" : "fail") + " : " + json);
                        token.ThrowIfCancellationRequested();
                        // Sends the request built above. A false result shows a failure message
                        // and cancels, and the next wait or token check then throws.
                        json = CommandBuilder.BuildCommand(MovieCommand.EXPORT_MOVIE, exportMovieContent);
                        Task.Run(() =>
                        {
                            rs = MovieMakerClient.ExportContext.PlayControl(json);
                        }, token).Wait(token);

                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "export movie " + (rs ? "success" : "fail") + " : " + json);
                        token.ThrowIfCancellationRequested();
                        if (!rs)
                        {

                            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Warn, "export send EXPORT_MOVIE Command fail.");
                            actionMessage?.Invoke("Export Failed.");
                            cancellationSource.Cancel();
                        }
                        //check export complete and export progress
                        var notComplete = true;
                        var isDone = false;
                        // The total frame count is read once; the loop below compares each polled
                        // position against it.
                        json = CommandBuilder.BuildCommand(MovieCommand.EXPORT_TOTALPOS, null);
                        int totoal = 0;
                        Task.Run(() =>
                        {
                            totoal = MovieMakerClient.ExportContext.GetFramePos(json);
                        }, token).Wait(token);
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, string.Format("get export total frames {0} : {1}", totoal, json));
                        token.ThrowIfCancellationRequested();
                        int current = 0;
                        while (notComplete)
                        {
                            token.ThrowIfCancellationRequested();
                            json = CommandBuilder.BuildCommand(MovieCommand.EXPORT_CURRENTPOS, null);
                            Task.Run(() =>
                            {
                                current = MovieMakerClient.ExportContext.GetFramePos(json);
                            }, token).Wait(token);
                            // The position is polled once a second, and progress is the floored
                            // percentage, never under 2. Frame 1 of 1000 gives 0.1, floored to 0
                            // and raised to 2, while frame 500 gives 50. A total of 0 divides by
                            // 1, and a position past the total is only logged.
                            if (current <= totoal)
                            {
                                var percent = Math.Floor(((Convert.ToDouble(current) / (totoal == 0 ? 1 : totoal)) * 100));
                                if (percent < 2) percent = 2;
                                ExportProgressPercentage = percent;
                            }
                            else
                            {
                                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Warn, string.Format("export {0}---{1}", current, totoal));
                            }
                            Task.Delay(1000, token).Wait(token);
                            // The loop ends once a poll reaches the last frame, e.g. 999 of
                            // 1000, or passes it; an empty timeline (0 frames) ends at once.
                            if (current + 1 >= totoal)
                            {
                                // Asks the service whether the file is complete up to 300 times,
                                // one second apart, about five minutes in all. After the loop,
                                // whichever way it ended, progress is set to 100 and the export is
                                // recorded with its format, names, resolution, size estimate and
                                // duration.
                                json = CommandBuilder.BuildCommand(MovieCommand.VERIFI_EXPORTCOMPLETED, null);

                                for (int i = 0; i < 300; i++)
                                {
                                    token.ThrowIfCancellationRequested();
                                    Task.Run(() =>
                                    {
                                        isDone = MovieMakerClient.ExportContext.VerifyExportCompleted(json);
                                    }, token).Wait(token);
                                    if (isDone)
                                        break;
                                    Task.Delay(1000, token).Wait(token);
                                }

                                ExportProgressPercentage = 100;
                                SingletonBase<UserOperateDataService>.Instance.GeneralOperate("Export", "FormatType:" + selectedFormatType.Name
                                    + ";ExportName:" + ExportName + ";ExportFullName:" + ExportFullName + ";ExportResolution:" + ExportResolution
                                    + ";ExportSize:" + ExportSize + "M;ExportDuration:" + ExportDuration, false);
                                notComplete = false;
                            }
                        }
                        IsExporting = false;
                        StopUserTimer();
                        return true;
                    }
                    catch (Exception es)
                    {
                        // Every exception ends here, including the OperationCanceledException from
                        // a cancelled token. The stop command is sent with a wait of at most 100
                        // ms, and the result is false.
                        IsExporting = false;
                        exception = true;
                        StopUserTimer();

                        var jsonStopExprot = CommandBuilder.BuildCommand(MovieCommand.STOPEXPORT_MOVIE, null);
                        Task.Factory.StartNew(() =>
                        {
                            MovieMakerClient.ExportContext.PlayControl(jsonStopExprot);
                        }).Wait(100);

                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, es.StackTrace, es);
                        return false;
                    }
                    finally
                    {
                        // Runs after success and failure alike: the export connection is closed, a
                        // partial output file is deleted only after an exception, and export is
                        // enabled again.
                        MovieMakerClient.ExportContext.Close();
                        if (exception == true)
                        {
                            if (File.Exists(ExportFullName))
                            {
                                try
                                {
                                    File.Delete(ExportFullName);
                                }
                                catch (Exception)
                                {
                                    //读写冲突，不再主动删除这个文件
                                }
                            }
                        }
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "end export.");
                        IsExportEnabled = true;
                    }
                }, cancellationSource.Token);
            }
            catch (Exception ex)
            {
                // Setup failed before the task started, so export is enabled again and a completed
                // false task is returned instead of throwing.
                IsExporting = false;
                IsExportEnabled = true;
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Path of the last timeline XML obtained by SaveMLTCache.
        /// </summary>
        private string mltXMLFile;

        /// <summary>
        /// 保存缓存XML文件
        /// </summary>
        string SaveMLTCache()
        {
            // Asks the player client (this dialog's or the main one) to save the timeline and
            // return the file path, which becomes XmlFile in the export request.
            var jsonExport = CommandBuilder.BuildCommand(MovieCommand.SAVE_XMLFILE, null);
            if (ClientProxy != null)
            {
                mltXMLFile = ClientProxy.GetMeltXmlPath(jsonExport);
            }
            else
            {
                mltXMLFile = PlayerMainVM.ClientProxy.GetMeltXmlPath(jsonExport);
            }
            return mltXMLFile;
        }

        /// <summary>
        /// Seconds elapsed in the current export; StopUserTimer resets it.
        /// </summary>
        int timeCount = 0;
        System.Timers.Timer userTimer;
        /// <summary>
        /// Creates the one-second timer only when none exists; a second call while one runs keeps
        /// it and only resets the label to 00:00:00.
        /// </summary>
        void StartUserTimer()
        {
            ExportUsedTime = "00:00:00";
            if (userTimer == null)
            {
                userTimer = new System.Timers.Timer(1000);
                userTimer.Elapsed += UserTimer_Elapsed;
                userTimer.Start();
            }
        }
        /// <summary>
        /// Detaches, stops and disposes the timer, and clears the field even if disposal throws;
        /// with no timer it only resets the count. ExportProcessAsync calls it both before starting
        /// and when the run ends.
        /// </summary>
        void StopUserTimer()
        {
            if (userTimer != null)
            {
                try
                {
                    userTimer.Elapsed -= UserTimer_Elapsed;
                    userTimer.Stop();
                    userTimer.Dispose();
                }
                catch (Exception e)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Warn, "stop user timer fail.", e);
                }
                finally
                {
                    userTimer = null;
                }
            }
            timeCount = 0;
        }

        /// <summary>
        /// Called on each elapsed event, one second apart; a count of 3725 gives 01:02:05.
        /// </summary>
        private void UserTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timeCount++;
            TimeSpan timeSpan = new TimeSpan(0, 0, timeCount);
            ExportUsedTime = timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
        }

        /// <summary>
        /// Sends the largest screen bound to the player client; only the constructor calls it, and
        /// only when a client was passed in.
        /// </summary>
        private void SendFullScreenBound()
        {
            var bound = ScreenUtil.GetScreenMaxBound();
            SendFullScreenBoundCommand(bound.Width, bound.Height);
        }

        private void SendFullScreenBoundCommand(int width, int height)
        {
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("full screen bound width:{0} height:{1}", width, height));
            var model = new FullScreenBound
            {
                Width = width,
                Height = height
            };
            var json = CommandBuilder.BuildCommand(MovieCommand.SEND_FULLSCREEN_BOUND_COMMAND, model);
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "start send full screen bound command. " + json);
            bool isOK = ClientProxy.PlayControl(json);
            var tips = isOK ? "success" : "fail";
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "full screen bound command " + tips);
        }

        /// <summary>
        /// Undoes the dialog's effect on the main player: the event handlers are removed and the
        /// consumer is started again, then the display returns to windowed mode and the playhead to
        /// the frame saved at construction. The two try blocks keep a failure in the first from
        /// skipping the restore in the second.
        /// </summary>
        public void Closed(int playHandle)
        {
            try
            {
                PlayManager.OnPlayProgressChanged -= PlayManager_OnPlayProgressChanged;
                PlayManager.OnPlayStatusChanged -= PlayManager_OnPlayStatusChanged;
                StartConsumer();
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
            try
            {
                ResetDisplay(false, playHandle);
                PlayManager.Pause();
                PlayManager.Seek(this.main_CurrentFrameNo, MovieCommand.TIMELINE_SEEK);
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// Sends STOP_CONSUMER through this dialog's client, or through the main player's client
        /// when none was given; the result is only logged.
        /// </summary>
        public void StopConsumer()
        {
            string json = CommandBuilder.BuildCommand(MovieCommand.STOP_CONSUMER, "");

            IMovieMakerClient movieMakerClientProxy = null;
            if (this.ClientProxy == null)
            {
                movieMakerClientProxy = PlayerMainVM.ClientProxy;
            }
            else
            {
                movieMakerClientProxy = this.ClientProxy;
            }
            var rs = movieMakerClientProxy.SendCommand(json);
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("export stop_consumer command {0}", rs));
        }
        /// <summary>
        /// Counterpart of StopConsumer, sent before preview playback and when the dialog closes,
        /// with the same client fallback.
        /// </summary>
        private void StartConsumer()
        {
            string json = CommandBuilder.BuildCommand(MovieCommand.START_CONSUMER, "");
            IMovieMakerClient movieMakerClientProxy = null;
            if (this.ClientProxy == null)
            {
                movieMakerClientProxy = PlayerMainVM.ClientProxy;
            }
            else
            {
                movieMakerClientProxy = this.ClientProxy;
            }

            var rs = movieMakerClientProxy.SendCommand(json);
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("export start_consumer command {0}", rs));
        }
        #endregion
    }
}
