/*
 * Drives the template browser window: it builds category groups of templates, merges templates
 * reported later through the messenger, downloads template packages in a background task, and
 * turns a chosen template into an editing session. For a chosen template, DoNextCmd, or
 * DoNextAdpter for photo albums, reads the saved project and opens the template server connection.
 * It then pairs the project's video entries with the stage clip view models by index and fills the
 * slots with candidate files on a BackgroundWorker behind a modal progress dialog. Finally it
 * sends the changes to the server and shows TemplateEditWindow. The worker and the code after the
 * progress dialog share captured locals; a null window or a set canceled flag tells the caller to
 * stop. The constructor must register for RscTplCheckEnd before LoadData broadcasts
 * RscFilesCheckStart, and View has to be set before NextCmd runs, because the flow ends by closing
 * or reshowing it.
 */
namespace WelteTra.Modules.TemplateModule.ViewModels
{
    using WelteTra.DialogViews;
    using WelteTra.DistributionModule.Windows;
    using WelteTra.Views;
    using WelteTra.Components.LoadingWait;
    using MovieMaker.Bll.CoreServices;
    using MovieMaker.Bll.Factoty;
    using MovieMaker.Bll.Interfaces;
    using MovieMaker.Bll.Services;
    using MovieMaker.Common.Base;
    using MovieMaker.Common.Factory;
    using MovieMaker.Common.Log4Net;
    using MovieMaker.Common.Model;
    using MovieMaker.Common.Utls;
    using MovieMaker.ElementsManager;
    using MovieMaker.Infrastructure.Entities;
    using MovieMaker.Infrastructure.Enums;
    using MovieMaker.Models;
    using MovieMaker.Models.Base;
    using MovieMaker.Models.Interfaces;
    using MovieMaker.Models.JsonModels;
    using MovieMaker.Models.Model;
    using MovieMaker.Models.Model.EnumType;
    using MovieMaker.Models.Model.ProjectManagementModel;
    using MovieMaker.Models.Model.ResourceUpdateModels;
    using MovieMaker.Models.Model.Templates;
    using MVVMLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Holds the grouped template list, the search text and the window it controls, and exposes the
    /// commands that the view binds to.
    /// </summary>
    public class TemplateMainWindowVM : ViewModelBase
    {
        /// <summary>
        /// Backing field of CurrentSelected; LoadData points it at the "All" group, which it always
        /// adds first.
        /// </summary>
        private TpGroup _currentSelected;

        private string _searchTxt;

        /// <summary>
        /// Backing field of SearchResult; the constructor starts it at Collapsed, and nothing else
        /// in this class changes it.
        /// </summary>
        private Visibility _searchResult;

        /// <summary>
        /// Redirects a fixed slot's template material to files derived from resourceFile and marks
        /// it as video when the extension is a video type. For example, X\abc\slot.mp4 sets
        /// PreviewPath to ConfigAppPath\TplMaterial\abc\slot.webm and ThumImagePath to
        /// X\abc\slot.png. Type and Category stay unchanged for any other extension.
        /// </summary>
        private void ReplaceMaterialModelOf3D(MaterialModel model, string resourceFile)
        {
            FileInfo file = new FileInfo(resourceFile);
            // The name of the folder that holds the file becomes the subfolder under TplMaterial.
            var tpId = file.Directory.Name;
            var fileName = Path.GetFileNameWithoutExtension(resourceFile);
            var tempPath = Path.Combine(PathUtils.ConfigAppPath, "TplMaterial", tpId, fileName + ".webm");
            model.PreviewPath = tempPath;

            var thumb = Path.Combine(file.DirectoryName, fileName + ".png");
            model.ThumImagePath = thumb;

            // GetExtension keeps the leading dot, so the list entries are compared in the form
            // ".mp4".
            var ext = Path.GetExtension(resourceFile);
            if (FileOpration.VideoTypeList.Contains(ext))
            {
                model._Type = MaterialType.Video;
                model.Category = MediaType.Videos;
            }
        }

        /// <summary>
        /// Photo-album variant of the DoNextCmd flow. Its slots are the Track0 sub clips of a
        /// single AddMultClipContent, and those sub clips are edited in place. All filled sub clips
        /// go to the server in one ALERT_MULTI_VIDEO command, and the background music is trimmed
        /// to the end of the last sub clip.
        /// </summary>
        private void DoNextAdpter(ProjectManagementModel pModel, TemplateModel tplData)
        {
            // Stages are refreshed first because their clip view models are built from
            // tplData.Stages further down.
            tplData.RefreshStage();
            // When the connection to the local template server cannot be opened, the method
            // returns without a message.
            if (!MovieMakerClient.TemplateContext.OpenNew("127.0.0.1", 9102))
                return;

            // The server's log folder is set to CachePath. The result is only logged, so a failure
            // here does not stop the import.
            var logLoc = new LOGDirectoryContent() { LogPath = PathUtils.CachePath };
            var cmd = CommandBuilder.BuildCommand(MovieCommand.LOG, logLoc);
            var cmdre = MovieMakerClient.TemplateContext.SendCommand(cmd);
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "set template server log path " + (cmdre ? "success" : "fail") + " : " + cmd);

            // The slots come from the first video of the first operation log, which must be an
            // AddMultClipContent: its Track0 sub clips, in order.
            AddMultClipContent multi = pModel._OperationLogs.FirstOrDefault()._videos.FirstOrDefault() as AddMultClipContent;
            // From here on, each early exit closes the template context opened above, so the
            // connection is not left open.
            if (multi == null)
            {
                MovieMakerClient.TemplateContext.Close();
                return;
            }

            // Candidate files for the slots; null or an empty list ends the flow.
            List<string> files = FileOpration.GetFilesWithoutAudioAndGif(true);
            if (files == null || files.Count <= 0)
            {
                MovieMakerClient.TemplateContext.Close();
                return;
            }

            TemplateEditViewModel tpEditVm = new TemplateEditViewModel() { ProjectModel = pModel, AddMultContent = multi };
            // Only Track0 sub clips count as slots. The stages must yield exactly that many clip
            // view models, because clipVms[i] is paired with the i-th Track0 sub clip in order.
            int clipCount = multi.SubClips.Count(a => a.TrackID == "Track0");
            List<ClipViewModel> clipVms = new List<ClipViewModel>();
            tpEditVm.Stages = TemplateModelExt.ToStageViewModel(tplData.Stages);
            foreach (var item in tpEditVm.Stages)
            {
                clipVms.AddRange(item.Clips);
            }
            // A count mismatch means the stages and the project disagree, so the template is
            // refused.
            if (clipVms.Count != clipCount)
            {
                MovieMakerClient.TemplateContext.Close();
                ShowDialog("Failed to load template.");
                return;
            }
            int clipMin = int.MaxValue;//用来在设置导入视频的默认截取区间
            int slotLength = 0;
            var track0 = multi.SubClips.Where(a => a.TrackID == "Track0").ToList();
            for (int i = 0; i < clipCount; i++)
            {
                if (track0[i].TrackID == "Track0")
                {
                    // Each slot view model keeps its template sub clip; the worker later reads In,
                    // Out, RawModel and the sub clip itself from it.
                    clipVms[i].TpContentInfo = track0[i];
                    if (clipVms[i].BoxModel.CanReplace)
                    {
                        slotLength = int.Parse(track0[i].Out) - int.Parse(track0[i].In) + 1;
                        if (slotLength < clipMin)
                            clipMin = slotLength;
                    }
                }
            }

            // The progress dialog's maximum is the slot count. DoWork hands the lambda to a
            // BackgroundWorker, whose sender is cast back at the top of the lambda, and ShowDialog
            // blocks until that work ends.
            LoadRawData rawLoader = new LoadRawData();
            rawLoader.SetMaxnum(clipCount);
            List<string> filteredFile = new List<string>();
            List<MovieMaker.Models.JsonModels.AddMultClipContent.SubClip> acts = new List<MovieMaker.Models.JsonModels.AddMultClipContent.SubClip>();
            // These locals are shared between the worker lambda and the code after ShowDialog.
            // canceled and window decide whether the editor opens, and filteredFile and errorFiles
            // feed the rejection message.
            bool canceled = false;
            TemplateEditWindow window = null;
            StringBuilder errorFiles = new StringBuilder();
            string lastFile = "";
            var thumbService = new ThumbManager();
            // Files and slots advance separately: i walks the files, and processedCount is the
            // next slot to fill, so a rejected file leaves the same slot open for the next file.
            rawLoader.DoWork((ss, ee) =>
            {
                BackgroundWorker loader = ss as BackgroundWorker;
                int processedCount = 0;
                string newFileName = "";
                string lastActFileName = "";

                for (int i = 0; i < files.Count; i++)
                {
                    newFileName = "";
                    // The non-short-circuit | reads both flags. Either one sets canceled and
                    // leaves window null, so the caller returns after the dialog.
                    if (loader.CancellationPending | canceled)//如果被取消，退出
                    {
                        canceled = true; return;
                    }
                    // Once every slot is filled, the remaining files are ignored and are not
                    // reported.
                    if (processedCount >= clipCount)
                    {
                        break;
                    }

                    MaterialModel item = null;
                    string ext = Path.GetExtension(files[i]);
                    // For images, a PNG copy is made through a ThumbManager for "UserImgs", and
                    // that copy is what gets imported. GIF images skip this and fall back to the
                    // original below.
                    if (FileOpration.ImageTypeList.Contains(ext, StringComparer.OrdinalIgnoreCase))
                    {
                        if (ext.ToLower() != ".gif")
                        {
                            ThumbManager thumbService1 = new ThumbManager("UserImgs");
                            //获取缩略图
                            newFileName = thumbService1.GetThumbTem(files[i], System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }
                    else
                    {
                        lastActFileName = files[i];
                        newFileName = files[i];
                    }
                    //如果获取缩略图失败，以原图
                    if (newFileName == "")
                    {
                        lastActFileName = files[i];
                        newFileName = files[i];
                    }
                    // The material model is built from newFileName, which is the PNG copy for
                    // images. A null model marks the file as unreadable and keeps the slot open.
                    item = FileOpration.GetModelByFileImport(newFileName, thumbService, 0);

                    if (item == null)
                    {
                        errorFiles.AppendLine(files[i]);
                        continue;
                    }

                    // limit is the slot's inclusive frame span: In "0" and Out "74" give 75. A
                    // video shorter than that in a replaceable slot is filtered out, and pictures
                    // never are.
                    ContentBase cont = clipVms[processedCount].TpContentInfo;
                    int limit = int.Parse(cont.Out) - int.Parse(cont.In) + 1;
                    if (clipVms[processedCount].BoxModel.CanReplace && item.Category != MediaType.Pictures && item.FpsLength < limit)
                    {
                        filteredFile.Add(files[i]);
                        continue;
                    }


                    // A fixed slot does not take the file. i-- makes the loop offer the same file
                    // to the next slot, and the slot gets its template material redirected to
                    // NullFile. With slots [fixed, replaceable] and files [a], a ends up in slot
                    // 1. The temporary PNG is deleted because the retry generates it again.
                    if (!clipVms[processedCount].BoxModel.CanReplace)
                    {
                        //删除中间生成的缩略图
                        if (newFileName != "" && newFileName != files[i])
                        {
                            File.Delete(newFileName);
                            newFileName = "";
                            newFileName = lastActFileName;
                        }
                        i--;
                        item = clipVms[processedCount].TpContentInfo.RawModel;
                        string nullFile = clipVms[processedCount].BoxModel.NullFile;
                        ReplaceMaterialModelOf3D(item, nullFile);
                    }

                    // ReplaceSubClip changes the slot's template sub clip in place, so
                    // ContentInfo, ImportVideos and acts all hold the same object as
                    // TpContentInfo.
                    var sub = ReplaceSubClip(item, clipVms[processedCount]);
                    tpEditVm.ImportVideos.Add(sub);
                    clipVms[processedCount].ContentInfo = sub;
                    // Slots 2 and 3, when they exist, get OffsetFrame 25 and 50, and these are set
                    // again on every pass.
                    if (clipVms.Count > 2) clipVms[2].OffsetFrame = 25;
                    if (clipVms.Count > 3) clipVms[3].OffsetFrame = 50;
                    acts.Add(sub);
                    // Only replaceable slots are flagged as user imports and report progress;
                    // lastActFileName then records the accepted file.
                    if (clipVms[processedCount].BoxModel.CanReplace)
                    {
                        clipVms[processedCount].IsUserImport = true;
                        lastFile = Path.GetFileName(item.SourceFileAddress);
                        loader.ReportProgress(i, files[i]);
                        lastActFileName = files[i];
                    }
                    // The cut background image is set up as "image" for pictures and "video" for
                    // everything else.
                    var visualizationType = item.Category == MediaType.Pictures ? "image" : "video";

                    clipVms[processedCount].InitCutBgImg(sub.ID, item.PreviewPath, visualizationType);

                    // The import is logged for every slot filled in this loop, fixed slots
                    // included.
                    SingletonBase<UserOperateDataService>.Instance.SourceMateriaOperate(OperateCommand.IMPORT, item.DisplayName, item.FileFormat, item.FileSize.ToString(), item.Width + "*" + item.Height, item.FpsLength, "Template import material", item);
                    processedCount++;
                }

                // Slots left empty, because the files ran out or were rejected, get the template's
                // own material redirected to NullFile. Progress is still reported for them with
                // the last accepted file name.
                if (processedCount < clipVms.Count)
                {
                    for (int i = processedCount; i < clipVms.Count; i++)
                    {
                        var item = clipVms[i].TpContentInfo.RawModel;
                        string nullFile = clipVms[i].NullFile;
                        ReplaceMaterialModelOf3D(item, nullFile);
                        var sub = ReplaceSubClip(item, clipVms[i]);
                        tpEditVm.ImportVideos.Add(sub);
                        clipVms[i].ContentInfo = sub;
                        loader.ReportProgress(i, lastActFileName);
                        string visualizationtype = "image";
                        // Default slots always use their thumbnail, tagged "image".
                        clipVms[i].CutBgImg(sub.ID, item.ThumImagePath, visualizationtype, 2);
                    }

                }

                //判断是否取消
                if (loader.CancellationPending | canceled)//如果被取消，退出
                {
                    canceled = true; return;
                }

                //默认背景音乐，如果有的话
                ProjectContent proj = new ProjectContent() { FileName = tplData.CppProjectFile, };
                // The template's C++ project is loaded first. On failure a message is shown and
                // the worker returns with window still null.
                var cmdLoad = CommandBuilder.BuildCommand(MovieCommand.LOAD, proj);
                if (!MovieMakerClient.TemplateContext.SendCommand(cmdLoad))
                {
                    ShowDialog("Failed to load project. ");
                    return;
                }

                // Background music is applied only when the path is set and the file exists.
                if (!string.IsNullOrEmpty(tplData.BgMusic) && File.Exists(tplData.BgMusic))
                {
                    // bgEnd is the End of the last sub clip of any track, used as the music limit.
                    int bgEnd = multi.SubClips.LastOrDefault().End;
                    // This returns null when the first operation log has no audio entry, and then
                    // the music step is skipped.
                    ContentBase contentBase = ReplaceBgMusicPathOf3D(pModel._OperationLogs.FirstOrDefault()._Audios.FirstOrDefault(), tplData.BgMusic);
                    if (contentBase != null)
                    {
                        var bstart = int.Parse(contentBase.In);
                        // The music is trimmed so it ends at bgEnd. With In 100, Out 900 and bgEnd
                        // 600, the span of 800 exceeds 600, so Out becomes "500".
                        if (int.Parse(contentBase.Out) - bstart > bgEnd)
                        {
                            contentBase.Out = (bgEnd - bstart).ToString();
                        }
                        string op = CommandBuilder.BuildCommand(MovieCommand.ALERT, contentBase);
                        // If this ALERT fails, the failure only goes to the console and the import
                        // continues.
                        if (!MovieMakerClient.TemplateContext.SendCommand(op))
                        {
                            Console.WriteLine(">> 背景音乐处理失败");
                        }
                        // The first audio entry becomes the default audio only when none is set;
                        // ReplaceBgMusicPathOf3D has already pointed its Resource at BgMusic.
                        if (pModel._OperationLogs.FirstOrDefault()._DefaultAudio == null)
                        {
                            var item = pModel._OperationLogs.FirstOrDefault()._Audios.FirstOrDefault();
                            item.ClipData.Resource = tplData.BgMusic;
                            pModel._OperationLogs.FirstOrDefault()._DefaultAudio = item;
                        }
                    }
                }
                if (loader.CancellationPending | canceled)
                {
                    canceled = true; return;
                }

                // When at least one slot was filled, the multi-clip resource is resolved under
                // CachePath. All filled sub clips then go out in one ALERT_MULTI_VIDEO command,
                // and its result is not checked.
                if (acts.Count > 0)
                {
                    tpEditVm.AddMultContent.Resource = Path.Combine(PathUtils.CachePath, tpEditVm.AddMultContent.Resource);
                    var alterMultContent = new AlterMultiClipContent(tpEditVm.AddMultContent, 0, acts);
                    string cmd = CommandBuilder.BuildCommand(MovieCommand.ALERT_MULTI_VIDEO, alterMultContent);
                    MovieMakerClient.TemplateContext.SendCommand(cmd);

                }
                if (canceled)//如果被取消，退出
                    return;
                // The editor window must be created on the UI thread. A non-null window is the
                // worker's signal that the import succeeded.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    window = new TemplateEditWindow(tpEditVm);
                    window.isupdate = 1;
                }));
            });
            rawLoader.ShowDialog();
            // After cancellation or a failed step, the main view stays as it was and no editor is
            // shown.
            if (canceled || window == null) return;
            StringBuilder msg = new StringBuilder();
            // Files rejected for being too short and files that gave no model are listed together
            // in one message.
            if (filteredFile.Count != 0 || errorFiles.Length != 0)
            {
                msg.AppendLine("These files cannot be imported.");
                msg.AppendLine("The file format or file extension is unsupported, or the\r\nfile is corrupted or is too short.");
                if (filteredFile.Count != 0)
                {
                    msg.AppendLine(string.Join(Environment.NewLine, filteredFile));
                }
                if (errorFiles.Length != 0)
                {
                    msg.AppendLine(errorFiles.ToString());
                    errorFiles.Clear();
                }
            }
            if (msg.Length != 0)
                ShowDialog(msg.ToString());

            // The main view is hidden while the editor runs modally.
            this.View?.Hide();
            var result = window.ShowDialog();

            // Once the editor closes, playback control is sent and the server connection closed.
            // The clip view models are then disposed, references dropped and a full collection
            // forced before the end of use is logged.
            var playControlCmd = CommandBuilder.BuildCommand(MovieCommand.PLAY_CONTROL, null);
            MovieMakerClient.TemplateContext.PlayControl(playControlCmd);
            MovieMakerClient.TemplateContext.Close();
            clipVms.ForEach(a => a.Dispose());
            clipVms.Clear();
            clipVms = null;
            rawLoader.Owner = null;
            rawLoader = null;
            tpEditVm = null;
            window.Dispose();
            window = null;
            pModel = null;
            GC.Collect();
            GC.WaitForFullGCComplete();
            GC.Collect();
            SingletonBase<UserOperateDataService>.Instance.MeterialOperate(UserOperateLogType.Template, tplData.Name, OperateCommand.EXPORT, "End using template-" + tplData.Name);

            // A true dialog result closes the main view; any other result shows it again modally.
            if (result.HasValue && result.Value)
            {
                this.View.Close();
            }
            else
            {
                this.View.ShowDialog();
            }

        }

        /// <summary>
        /// Returns the path of a PNG copy scaled to fit 1920x1080 when the image exceeds either
        /// bound, and "" when it already fits. The larger side sets the scale: 3840x2160 becomes
        /// 1920x1080, and 1000x2000 becomes 540x1080. The source image is cast to Bitmap and
        /// disposed before returning.
        /// </summary>
        public string CheckFile(string filePath)
        {
            string newFile = "";

            System.Drawing.Image image = System.Drawing.Image.FromFile(filePath);
            double width = image.Width;
            double height = image.Height;

            if (width > 1920 || height > 1080)
            {
                if (width > height)
                {
                    var scale = width / 1920;
                    width = width / scale;
                    height = height / scale;
                }
                else
                {
                    var scale = height / 1080;
                    width = width / scale;
                    height = height / scale;
                }

                System.Drawing.Image ImgThumbnail = ((Bitmap)image).GetThumbnailImage((int)width, (int)height, null, System.IntPtr.Zero);


                // Each copy gets a new GUID name under CachePath\UserImgs, so repeated calls never
                // overwrite earlier copies.
                newFile = Path.Combine(PathUtils.CachePath, "UserImgs", string.Format("{0}.png", Guid.NewGuid()));
                //生成缩略图
                ImgThumbnail.Save(newFile, ImageFormat.Png);
                ImgThumbnail.Dispose();
            }
            image.Dispose();
            return newFile;
        }

        /// <summary>
        /// Points the first audio clip at bgMusicPath in place and builds an alter clip with its
        /// own In and Index and the literal Out "589". DoNextAdpter then trims that Out. Returns
        /// null when there is no audio entry.
        /// </summary>
        private ContentBase ReplaceBgMusicPathOf3D(AudioClipContent audioInfo, string bgMusicPath)
        {
            if (audioInfo == null) return null;
            audioInfo.ClipData.Resource = bgMusicPath;
            return audioInfo.ClipData.ToAlterClip(audioInfo.ClipData.In, "589", audioInfo.ClipData.Index);
        }

        /// <summary>
        /// Rewrites a slot's template sub clip in place for the new material and returns that same
        /// object. Pictures get "image" and "freeimage", anything else gets "video" for both
        /// fields, and the profile takes the material's size. TpContentInfo must hold an
        /// AddMultClipContent.SubClip, which DoNextAdpter ensures by assigning the Track0 sub
        /// clips.
        /// </summary>
        private AddMultClipContent.SubClip ReplaceSubClip(MaterialModel item, ClipViewModel clipViewModel)
        {
            var sourceType = item.Category == MediaType.Pictures ? "image" : "video";
            var mlt = item.Category == MediaType.Pictures ? "freeimage" : "video";

            var sub = clipViewModel.TpContentInfo as AddMultClipContent.SubClip;
            sub.RawModel = item;
            sub.Resource = item.PreviewPath;
            sub.Type = sourceType;
            sub.MltService = mlt;
            sub.Profile.Width = item.Width;
            sub.Profile.Height = item.Height;
            return sub;
        }



        /// <summary>
        /// All commands are assigned once in the constructor.
        /// </summary>
        public ICommand SearchCmd { get; private set; }

        public ICommand PlayPreviewCmd { get; private set; }

        public ICommand NextCmd { get; private set; }

        /// <summary>
        /// Downloads a template without a guard; CmdDoubleClickDnld below does the same behind
        /// CanDoubleClickDnldExecute.
        /// </summary>
        public ICommand CmdDownload { get; private set; }
        public ICommand CmdDoubleClickDnld { get; private set; }

        /// <summary>
        /// The setter ignores an unchanged value and otherwise raises change notification for the
        /// bound group list.
        /// </summary>
        public TpGroup CurrentSelected
        {
            get { return _currentSelected; }
            set
            {
                if (value == _currentSelected)
                    return;

                _currentSelected = value;
                OnPropertyChanged(() => CurrentSelected);
            }
        }

        /// <summary>
        /// Holds the text that DoSearch broadcasts; changes raise notification.
        /// </summary>
        public string SearchTxt
        {
            get { return _searchTxt; }
            set
            {
                if (value == _searchTxt)
                    return;

                _searchTxt = value;
                OnPropertyChanged(() => SearchTxt);
            }
        }

        /// <summary>
        /// Index 0 is the "All" group from LoadData. ReloadElems adds groups and templates later on
        /// the UI thread.
        /// </summary>
        public ObservableCollection<TpGroup> TemplateItems { get; protected set; }

        /// <summary>
        /// Bound visibility of the search result area, with the same skip-if-unchanged rule as the
        /// other properties.
        /// </summary>
        public Visibility SearchResult
        {
            get { return _searchResult; }
            set
            {
                if (value == _searchResult)
                    return;

                _searchResult = value;
                OnPropertyChanged(() => SearchResult);
            }
        }

        /// <summary>
        /// The window this view model hides, closes or reshows when a template session ends.
        /// </summary>
        public Window View { get; set; }

        /// <summary>
        /// Registration for RscTplCheckEnd comes before LoadData, whose final broadcast starts the
        /// check that ReloadElems handles.
        /// </summary>
        public TemplateMainWindowVM()
        {

            Messenger.Default.Register<List<ClientElementFile>>(
                                                                        this,
                                                                        MessageTokenType.RscTplCheckEnd,
                                                                        ReloadElems);

            this.SearchCmd = new CommandBase(DoSearch);
            this.PlayPreviewCmd = new CommandBase(DoPlayPreviewCmd);
            this.NextCmd = new CommandBase(DoNextCmd);
            CmdDownload = new CommandBase(DoDownload);
            CmdDoubleClickDnld = new CommandBase(DoDoubleClickDnld, CanDoubleClickDnldExecute);
            this.TemplateItems = new ObservableCollection<TpGroup>();
            this.SearchResult = Visibility.Collapsed;
            LoadData();
        }

        /// <summary>
        /// Only broadcasts the current search text on "Tpl_Token_DoSearch"; the filtering happens
        /// in whoever receives it.
        /// </summary>
        private void DoSearch(object obj)
        {
            Messenger.Default.Send(this.SearchTxt, "Tpl_Token_DoSearch");
        }

        /// <summary>
        /// 替换下载的素材的资源和缩略图地址
        /// </summary>
        private void ReplaceMaterialModel(MaterialModel model, string resourceFile)
        {
            // Rewrites paths the same way as ReplaceMaterialModelOf3D but leaves MaterialType and
            // Category alone. For example, X\abc\slot.mp4 gives
            // ConfigAppPath\TplMaterial\abc\slot.webm and X\abc\slot.png.
            FileInfo file = new FileInfo(resourceFile);
            var tpId = file.Directory.Name;
            var fileName = Path.GetFileNameWithoutExtension(resourceFile);
            var tempPath = Path.Combine(PathUtils.ConfigAppPath, "TplMaterial", tpId, fileName + ".webm");
            model.PreviewPath = tempPath;

            var thumb = Path.Combine(file.DirectoryName, fileName + ".png");
            model.ThumImagePath = thumb;
        }

        /// <summary>
        /// Anything other than a TemplateModel is ignored. Otherwise the template is flagged as
        /// downloading before the download starts.
        /// </summary>
        private void DoDoubleClickDnld(object obj)
        {
            TemplateModel modelTpl = obj as TemplateModel;
            if (modelTpl != null)
            {
                modelTpl.IsDownloading = true;
                this.DnldElement(modelTpl);
            }
        }

        /// <summary>
        /// Enabled only for a template that is neither downloaded nor flagged as downloading.
        /// </summary>
        private bool CanDoubleClickDnldExecute(object obj)
        {
            TemplateModel modelTpl = obj as TemplateModel;
            return modelTpl != null && !modelTpl.IsDownload && !modelTpl.IsDownloading;
        }

        /// <summary>
        /// Main entry for using a template. The usage is logged before any check, so disabled or
        /// broken templates are logged too.
        /// </summary>
        private void DoNextCmd(object obj)
        {
            var data = obj as TemplateModel;
            if (data == null) return;
            SingletonBase<UserOperateDataService>.Instance.MeterialOperate(UserOperateLogType.Template, data.Name, OperateCommand.EXPORT, "Using template-" + data.Name);

            // A disabled template opens FeedBackView instead of the editor.
            if (!data.Enable)
            {
                FeedBackView fb = new FeedBackView();
                fb.ShowDialog();
                return;
            }

            ISerializer serilizer = SerializerFactory.GetSerilizer(SerializerProviderType.JSON);
            if (serilizer == null)
            {
                ShowDialog("Failed to load template.");
                return;
            }
            // A null project means the template cannot be used. A new template that is not yet
            // downloaded gets a download prompt, and any other case gets a load failure.
            ProjectManagementModel model = serilizer.DeSerialize<ProjectManagementModel>(data.ProjectFile);
            if (model == null)
            {
                if (data.IsNewTp && !data.IsDownload)
                    this.ShowDialog("Please download this template first.");
                else
                    ShowDialog("Failed to load project. ");
                return;
            }



            try
            {
                // The project is stamped with the executing assembly's version; a failure is only
                // logged.
                model.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();//app version
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, "set template version fail.", ex);
            }

            model.XmlFile = data.BinFile;

            // Photo-album templates take the multi-clip path in DoNextAdpter.
            if (model.TplType == "photoalbum")
            {
                DoNextAdpter(model, data);
                return;
            }

            string dir = Environment.CurrentDirectory;
            var clips = model._OperationLogs[0]._videos;
            // Every ".mp4" in each video's paths becomes ".webm", so "a\b.mp4" turns into
            // "a\b.webm". A clip that throws, for example on a null path, is logged and the loop
            // continues with the others.
            foreach (var item in clips)
            {
                try
                {
                    item.Resource = item.Resource.Replace(".mp4", ".webm");
                    item.RawModel.FileName = item.RawModel.FileName.Replace(".mp4", ".webm");
                    item.RawModel.PreviewPath = item.RawModel.PreviewPath.Replace(".mp4", ".webm");
                    item.RawModel.SourceFileAddress = item.RawModel.SourceFileAddress.Replace(".mp4", ".webm");
                }
                catch (Exception ex)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, data.ProjectFile + " replace .mp4 to .webm fail", ex);
                }
            }

            // Same server setup as DoNextAdpter: open the local connection, then set the log
            // folder with only a logged result.
            if (!MovieMakerClient.TemplateContext.OpenNew("127.0.0.1", 9102))
                return;

            var logLoc = new LOGDirectoryContent() { LogPath = PathUtils.CachePath };
            var cmd = CommandBuilder.BuildCommand(MovieCommand.LOG, logLoc);
            var cmdre = MovieMakerClient.TemplateContext.SendCommand(cmd);
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "set template server log path " + (cmdre ? "success" : "fail") + " : " + cmd);

            List<string> files = FileOpration.GetFilesWithoutAudioAndGif(true);
            if (files == null || files.Count == 0)
            {
                MovieMakerClient.TemplateContext.Close();
                return;
            }
            // The timestamped console lines trace the stages of the import and do not affect the
            // flow.
            Console.WriteLine("模板导入开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
            TemplateEditViewModel tpEditVm = new TemplateEditViewModel() { ProjectModel = model };
            var tpsource = model._OperationLogs.FirstOrDefault()._videos;
            // clipCount counts only Track0 entries and caps how many slots the worker fills. The
            // check and pairing below use every video entry, so clipVms[i] pairs with tpsource[i]
            // across all tracks.
            int clipCount = tpsource.Count(a => a.TrackID == "Track0");
            Console.WriteLine("模板导入开始1:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
            List<ClipViewModel> clipVms = new List<ClipViewModel>();
            tpEditVm.Stages = TemplateModelExt.ToStageViewModel(data.Stages);
            foreach (var item in tpEditVm.Stages)
            {
                clipVms.AddRange(item.Clips);
            }
            if (clipVms.Count != tpsource.Count)
            {
                MovieMakerClient.TemplateContext.Close();
                ShowDialog("Failed to load template.");
                return;
            }

            Console.WriteLine("模板导入开始2:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
            int clipMin = int.MaxValue;//用来在设置导入视频的默认截取区间
            int slotLength = 0;
            for (int i = 0; i < tpsource.Count; i++)
            {
                // Every video entry, whatever its track, is bound to the clip view model at the
                // same index.
                clipVms[i].TpContentInfo = tpsource[i];
                if (tpsource[i].TrackID == "Track0")
                {
                    if (clipVms[i].BoxModel.CanReplace)
                    {
                        slotLength = int.Parse(tpsource[i].Out) - int.Parse(tpsource[i].In) + 1;
                        if (slotLength < clipMin)
                            clipMin = slotLength;
                    }
                }
            }
            Console.WriteLine("模板导入开始3:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
            // The progress maximum is the Track0 count, and acts collects IAction items that are
            // later sent as one batch.
            LoadRawData rawLoader = new LoadRawData();
            rawLoader.SetMaxnum(clipCount);
            List<string> filteredFile = new List<string>();
            List<IAction> acts = new List<IAction>();
            bool canceled = false;
            TemplateEditWindow window = null;
            StringBuilder errorFiles = new StringBuilder();
            string lastFile = "";

            var thumbService = new ThumbManager();
            Console.WriteLine("模板导入开始4:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
            rawLoader.DoWork((ss, ee) =>
            {
                BackgroundWorker loader = ss as BackgroundWorker;
                int processedCount = 0;

                // Slots are filled as in DoNextAdpter, except that each file is imported as is,
                // with no PNG copy for images.
                for (int i = 0; i < files.Count; i++)
                {
                    if (loader.CancellationPending | canceled)//如果被取消，退出
                    {
                        canceled = true; return;
                    }

                    if (processedCount >= clipCount)
                    {
                        break;
                    }

                    MaterialModel item = null;
                    Console.WriteLine("模板导入开始获取素材文件属性开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                    item = FileOpration.GetModelByFileImport(files[i], thumbService, 0);
                    Console.WriteLine("模板导入开始获取素材文件属性结束:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                    // A file that yields no model is recorded and the same slot waits for the next
                    // file.
                    if (item == null)
                    {
                        errorFiles.AppendLine(files[i]);
                        continue;
                    }

                    var tpCont = clipVms[processedCount].TpContentInfo;
                    // Inclusive frame span of the slot, for example In "10" and Out "59" give 50;
                    // shorter videos in replaceable slots are filtered out.
                    int limit = int.Parse(tpCont.Out) - int.Parse(tpCont.In) + 1;
                    if (clipVms[processedCount].BoxModel.CanReplace && item.Category != MediaType.Pictures && item.FpsLength < limit)
                    {
                        filteredFile.Add(files[i]);
                        continue;
                    }

                    // A fixed slot reuses its template material pointed at NullFile and retries
                    // the same file for the next slot through i--. Replaceable slots instead log
                    // the import here.
                    if (!clipVms[processedCount].BoxModel.CanReplace)
                    {
                        i--;
                        item = clipVms[processedCount].TpContentInfo.RawModel;
                        string nullFile = clipVms[processedCount].BoxModel.NullFile;
                        this.ReplaceMaterialModel(item, nullFile);
                    }
                    else
                    {
                        SingletonBase<UserOperateDataService>.Instance.SourceMateriaOperate(OperateCommand.IMPORT, item.DisplayName, item.FileFormat, item.FileSize.ToString(), item.Width + "*" + item.Height, item.FpsLength, data.Name + "-Template import material", item);
                    }

                    Console.WriteLine("模板导入开始替换工程切片开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                    try
                    {
                        // An exception while building the replacement clip is logged and a failure
                        // message shown; the worker returns with window null, so no editor opens.
                        var add = ReplaceClip(item, clipVms[processedCount], processedCount);
                        tpEditVm.ImportVideos.Add(add);
                        clipVms[processedCount].ContentInfo = add;

                        // Only replaceable slots produce an ALERT action; fixed slots just keep
                        // their rebuilt clip as content.
                        if (clipVms[processedCount].BoxModel.CanReplace)
                        {
                            JsonActionBase act = new JsonActionBase(MovieCommand.ALERT, add);
                            acts.Add(act);
                        }


                    }
                    catch (Exception ex)
                    {
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
                        ShowDialog("Failed to load project. ");
                        return;
                    }


                    Console.WriteLine("模板导入开始替换工程切片结束:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));



                    // Progress reports the file name taken from the material's SourceFileAddress.
                    if (clipVms[processedCount].BoxModel.CanReplace)
                    {
                        clipVms[processedCount].IsUserImport = true;
                        lastFile = Path.GetFileName(item.SourceFileAddress);
                        loader.ReportProgress(i, lastFile);

                    }

                    processedCount++;
                }

                Console.WriteLine("模板导入开始处理导入的文件少于模板中的文件开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));

                // Unfilled slots get their template material redirected to NullFile and a rebuilt
                // clip, but no ALERT action.
                if (processedCount < clipVms.Count)
                {
                    for (int i = processedCount; i < clipVms.Count; i++)
                    {
                        var item = clipVms[i].TpContentInfo.RawModel;
                        string nullFile = clipVms[i].NullFile;
                        this.ReplaceMaterialModel(item, nullFile);
                        var add = ReplaceClip(item, clipVms[i], i);
                        tpEditVm.ImportVideos.Add(add);
                        clipVms[i].ContentInfo = add;
                        Console.WriteLine("模板导入开始默认素材ReportProgress开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                        loader.ReportProgress(i, lastFile);
                        Console.WriteLine("模板导入开始默认素材ReportProgress开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                    }
                }

                Console.WriteLine("模板导入开始处理导入的文件少于模板中的文件结束:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));



                Console.WriteLine("模板导入加载模板工程开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                if (loader.CancellationPending | canceled)//如果被取消，退出
                {
                    canceled = true; return;
                }


                ProjectContent proj = new ProjectContent() { FileName = data.CppProjectFile };
                var cmdLoad = CommandBuilder.BuildCommand(MovieCommand.LOAD, proj);
                // The project load must succeed before the batched actions are sent.
                if (!MovieMakerClient.TemplateContext.SendCommand(cmdLoad))
                {
                    ShowDialog("Failed to load project. ");
                    return;
                }

                Console.WriteLine("模板导入加载模板工程结束:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                Console.WriteLine("模板导入加处理背景开始:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                // The background music action joins the same batch as the slot alterations and
                // keeps the clip's own In and Out.
                if (!string.IsNullOrEmpty(data.BgMusic) && File.Exists(data.BgMusic))
                {
                    IAction bgMusicAction = ReplaceBgMusicPath(model._OperationLogs.FirstOrDefault()._Audios.FirstOrDefault(), data.BgMusic);
                    if (bgMusicAction != null)
                    {
                        acts.Add(bgMusicAction);


                        // The first audio entry becomes the default only when none is set.
                        if (model._OperationLogs.FirstOrDefault()._DefaultAudio == null)
                        {
                            var item = model._OperationLogs.FirstOrDefault()._Audios.FirstOrDefault();
                            item.ClipData.Resource = data.BgMusic;
                            model._OperationLogs.FirstOrDefault()._DefaultAudio = item;
                        }
                    }
                }

                if (loader.CancellationPending | canceled)//如果被取消，退出
                {
                    canceled = true; return;
                }

                // All actions go out in one multi-action command, and the JSON is logged first. A
                // failed send shows a message and leaves window null.
                if (acts.Count > 0)
                {
                    //如果导入了文件则执行
                    string json = CommandBuilder.BuildMultActionCommand(acts);
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, "upJson:" + json);
                    if (!MovieMakerClient.TemplateContext.SendCommand(json))
                    {
                        ShowDialog("Failed to load template.");
                        return;
                    }
                }
                if (canceled)//如果被取消，退出
                    return;
                Console.WriteLine("模板导入加处理背景结束:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                Console.WriteLine("模板显示:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));

                // The window is built on the UI thread; a non-null value lets the code after
                // ShowDialog open it.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    window = new TemplateEditWindow(tpEditVm);
                    window.isupdate = 1;
                }));
            });//完成之后，执行模板的导入
            rawLoader.ShowDialog();

            // Cancellation or any failed step inside the worker ends here without touching the
            // main view.
            if (canceled || window == null) return;
            StringBuilder msg = new StringBuilder();
            if (filteredFile.Count != 0 || errorFiles.Length != 0)
            {
                msg.AppendLine("These files cannot be imported.");
                msg.AppendLine("The file format or file extension is unsupported, or the\r\nfile is corrupted or is too short.");
                if (filteredFile.Count != 0)
                {
                    msg.AppendLine(string.Join(Environment.NewLine, filteredFile));
                }
                if (errorFiles.Length != 0)
                {
                    msg.AppendLine(errorFiles.ToString());
                    errorFiles.Clear();
                }
            }
            if (msg.Length != 0)
                ShowDialog(msg.ToString());

            // Same session teardown as DoNextAdpter, except that the pairing list is cleared and
            // no play control is sent.
            this.View?.Hide();
            var result = window.ShowDialog();
            tpsource.Clear();
            tpsource = null;
            clipVms.ForEach(a => a.Dispose());
            clipVms.Clear();
            clipVms = null;
            rawLoader.Owner = null;
            rawLoader = null;
            tpEditVm = null;
            window.Dispose();
            window = null;
            model = null;
            GC.Collect();
            GC.WaitForFullGCComplete();
            GC.Collect();
            SingletonBase<UserOperateDataService>.Instance.MeterialOperate(UserOperateLogType.Template, data.Name, OperateCommand.EXPORT, "End using template-" + data.Name);


            // A true result from the editor closes the main view; otherwise the main view is shown
            // again modally.
            if (result.HasValue && result.Value)
            {
                this.View.Close();
            }
            else
            {
                this.View.ShowDialog();
            }
        }

        /// <summary>
        /// 用文件item替换clip中的RawModel并生成SubClip与Clip
        /// </summary>
        private AddClipContent ReplaceClip(MaterialModel item, ClipViewModel clipVm, int clipIndex)
        {
            // Builds a new AlertClip instead of editing the template entry. ID, track and type
            // come from the slot, Index and IndexOld take clipIndex, and In is "0" with Out set to
            // the slot's Out minus In. So a slot with In 25 and Out 124 gives Out "99", covering
            // the same 100 frames from the start of the new source. Pictures use "freeimage" and
            // other media "avformat".
            var mlt = item.Category == MediaType.Pictures ? "freeimage" : "avformat";
            var clip = new AlertClip()
            {
                ID = clipVm.TpContentInfo.ID,
                In = "0",
                Out = (int.Parse(clipVm.TpContentInfo.Out) - int.Parse(clipVm.TpContentInfo.In)).ToString(),
                Index = clipIndex,
                MltService = mlt,
                Resource = item.PreviewPath,
                Title = item.DisplayName,
                Type = (clipVm.TpContentInfo as AddClipContent).Type,
                TrackID = clipVm.TpContentInfo.TrackID,
                RawModel = item,
                IndexOld = clipIndex
            };
            // The template clip's effect ids are carried over to the replacement.
            clip.EffectIds = (clipVm.TpContentInfo as AddClipContent).EffectIds;

            // When the slot has an HTML file, that file and its "_customize" and "_fullscreen"
            // siblings are copied into TempFilesCachPath, overwriting earlier copies. If any of
            // the three is missing, the method returns null.
            if (!string.IsNullOrEmpty(clipVm.BoxModel.Html))
            {
                //复制预览目录
                if (!File.Exists(clipVm.BoxModel.Html))
                {
                    return null;
                }

                String inputFileName = System.IO.Path.GetFileName(clipVm.BoxModel.Html);

                String extDir = PathUtils.TempFilesCachPath;
                String outputFileName = Path.Combine(extDir, inputFileName);
                File.Copy(clipVm.BoxModel.Html, outputFileName, true);

                String fileName = System.IO.Path.GetFileNameWithoutExtension(clipVm.BoxModel.Html);
                string siblingHtml = clipVm.BoxModel.Html.Replace(fileName, fileName + "_customize");
                if (!File.Exists(siblingHtml))
                {
                    return null;
                }
                String inputFileName2 = System.IO.Path.GetFileName(siblingHtml);

                String outputFileName2 = Path.Combine(PathUtils.TempFilesCachPath, inputFileName2);
                File.Copy(siblingHtml, outputFileName2, true);

                siblingHtml = clipVm.BoxModel.Html.Replace(fileName, fileName + "_fullscreen");

                if (!File.Exists(siblingHtml))
                {
                    return null;
                }
                String inputFileName3 = System.IO.Path.GetFileName(siblingHtml);

                String outputFileName3 = Path.Combine(PathUtils.TempFilesCachPath, inputFileName3);
                File.Copy(siblingHtml, outputFileName3, true);
            }
            return clip;
        }

        /// <summary>
        /// Points the first audio clip at bgMusicPath in place and wraps an alter clip, with the
        /// clip's unchanged In, Out and Index, in an ALERT action for the batch. Returns null when
        /// there is no audio entry.
        /// </summary>
        private IAction ReplaceBgMusicPath(AudioClipContent audioInfo, string bgMusicPath)
        {
            if (audioInfo == null) return null;
            audioInfo.ClipData.Resource = bgMusicPath;
            AlertClip alertClip = audioInfo.ClipData.ToAlterClip(audioInfo.ClipData.In, audioInfo.ClipData.Out, audioInfo.ClipData.Index);
            return new JsonActionBase(MovieCommand.ALERT, alertClip);
        }
        /// <summary>
        /// Runs the message dialog through the UI dispatcher so the worker can call it. Invoke
        /// waits until the delegate finishes, so the calling thread pauses meanwhile.
        /// </summary>
        private void ShowDialog(string msg)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                {
                    Buttons = ButtonType.OK,
                    DialogMessage = msg
                });
            }));

        }

        /// <summary>
        /// Opens a modal preview that receives NextCmd, so starting from the preview leads into the
        /// same DoNextCmd flow.
        /// </summary>
        private void DoPlayPreviewCmd(object obj)
        {
            var data = obj as TemplateModel;
            if (data == null)
                return;

            TemplatePreviewWindow window = new TemplatePreviewWindow(this.NextCmd, data);
            window.ShowDialog();

        }

        /// <summary>
        /// Builds the "All" group first, then one group per TpCatelog in order of first appearance.
        /// With the new config, templates whose IsOldResource is false come first (a bundled one,
        /// without element, counts as old). OrderBy is stable, so order is otherwise kept. "All"
        /// ends up selected.
        /// </summary>
        private void LoadData()
        {
            List<TemplateModel> tplModelList = null;
            if (ElementsService.IsNewConfigPrepared)
            {
                List<ClientCategoryFile> cates = ElementsService.GetElementsByRscType(ResourceTypes.Template);

                tplModelList = TemplateRepository.GetAllTpls(
                            ElementsService.IsNewConfigPrepared,
                            cates);

                tplModelList = tplModelList.OrderBy(it => it.ElementModel?.IsOldResource ?? true)
                                           .ToList();

            }
            else
            {
                tplModelList = TemplateRepository.GetAllTpls(false, null);
            }

            var groups = tplModelList.GroupBy(a => a.TpCatelog);
            TpGroup allgroup = new TpGroup() { GroupName = "All" };
            tplModelList.ForEach(it => allgroup.Items.Add(it));
            this.TemplateItems.Add(allgroup);
            foreach (IGrouping<string, TemplateModel> item in groups)
            {
                TpGroup group = new TpGroup() { GroupName = item.Key };
                var itemLst = item.ToList();
                if (ElementsService.IsNewConfigPrepared)
                {
                    itemLst = item.OrderBy(it => it.ElementModel?.IsOldResource ?? true).ToList();
                }
                itemLst.ForEach(it => group.Items.Add(it));
                TemplateItems.Add(group);
            }
            this.CurrentSelected = this.TemplateItems.FirstOrDefault();

            // ReloadElems handles the RscTplCheckEnd message that the constructor registered for.
            Messenger.Default.Send<ResourceTypes>(ResourceTypes.Template, MessageTokenType.RscFilesCheckStart);
        }


        /// <summary>
        /// Maps each reported element to its template category by ParentId and skips elements with
        /// no match. A category appears once per matching element, so it can repeat. Nothing
        /// happens when no category matched.
        /// </summary>
        public void ReloadElems(IEnumerable<ClientElementFile> datas)
        {
            List<ClientCategoryFile> totalCate = ElementsService.GetElementsByRscType(ResourceTypes.Template);
            List<ClientCategoryFile> surfaceCates = new List<ClientCategoryFile>();
            foreach (var clientElem in datas)
            {
                var tmpCate = totalCate.FirstOrDefault(it => it.Id == clientElem.ParentId);
                if (tmpCate != null)
                {
                    surfaceCates.Add(tmpCate);
                }
            }
            if (surfaceCates.Any())
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // Runs on the UI thread because it changes the bound collections. Any
                        // exception is logged and the rest of the merge is dropped.
                        var tpltMdlLst = TemplateRepository.GetTpls(surfaceCates);
                        var groups = tpltMdlLst.GroupBy(a => a.TpCatelog);
                        // The "All" group is found by name, matched case-insensitively; LoadData
                        // created it as the first group.
                        TpGroup groupAll = TemplateItems.FirstOrDefault(it => it.GroupName.Equals("All", StringComparison.OrdinalIgnoreCase));
                        foreach (IGrouping<string, TemplateModel> item in groups)
                        {
                            TpGroup group = null;

                            var existingGroup = TemplateItems.FirstOrDefault(it => it.GroupName.Equals(item.Key, StringComparison.OrdinalIgnoreCase));
                            // An existing group, matched by name ignoring case, gets only the
                            // templates whose Name it lacks, again ignoring case. Each one added
                            // is also appended to "All". For example, a group holding "Travel"
                            // receives "Wedding" but not "travel".
                            if (existingGroup != null)
                            {
                                group = existingGroup;
                                foreach (var template in item)
                                {
                                    if (!group.Items.Any(it => it.Name.Equals(template.Name, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        group.Items.Add(template);
                                        groupAll.Items.Add(template);
                                    }
                                }
                                continue;
                            }


                            // A category not yet shown becomes a new group appended at the end,
                            // and all of its templates are added to "All" without a duplicate
                            // check.
                            group = new TpGroup() { GroupName = item.Key };
                            item.ToList().ForEach(it => group.Items.Add(it));
                            group.Items.ToList().ForEach(it => groupAll.Items.Add(it));
                            TemplateItems.Add(group);
                        }
                    }
                    catch (Exception ex)
                    {
                        SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.Message, ex);
                    }
                }));

            }
        }

        /// <summary>
        /// Flags the template as downloading and starts the download. The argument is used without
        /// a null check, unlike DoDoubleClickDnld.
        /// </summary>
        private void DoDownload(object obj)
        {
            TemplateModel model = obj as TemplateModel;
            model.IsDownloading = true;
            this.DnldElement(model);
        }

        /// <summary>
        /// async void: callers cannot await it. DnldFile catches failures inside its task and
        /// reports them through the model's flags.
        /// </summary>
        public async void DnldElement(TemplateModel modelProxy)
        {
            await DnldFile(modelProxy);
        }

        /// <summary>
        /// Downloads a template package to ElemStorePath and extracts it under
        /// CachePath\ElementsDirectory\RelativePath. Any Resource subfolder is copied to
        /// TplMaterialCachPath\Title, the archive is deleted, and the model is marked downloaded,
        /// enabled and loaded. The task's result is true on every path shown, so IsDownload is what
        /// tells success from failure.
        /// </summary>
        private Task<bool> DnldFile(TemplateModel modelProxy)
        {
            var clientElem = modelProxy.ElementModel;
            // A bundled template has no element to download.
            if (clientElem == null)
            {
                modelProxy.IsDownloading = false;
                return Task.FromResult(true);
            }
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    var helper = new Helper();
                    // Extraction starts only when the download reports success and the archive
                    // actually exists.
                    if (helper.HttpDownload(clientElem.DownloadUrl, clientElem.ElemStorePath, modelProxy) && File.Exists(clientElem.ElemStorePath))
                    {
                        string extractPath = Path.Combine(Path.Combine(PathUtils.CachePath, "ElementsDirectory"), clientElem.RelativePath);
                        CompressUtl.DeCompressDirectory(clientElem.ElemStorePath, extractPath);
                        var tempPath = extractPath + @"\Resource";
                        if (Directory.Exists(tempPath))
                        {
                            string finalPath = Path.Combine(PathUtils.TplMaterialCachPath, clientElem.Title);
                            FileSystem.CopyFolder(tempPath, finalPath);
                        }

                        if (File.Exists(clientElem.ElemStorePath))
                        {
                            File.Delete(clientElem.ElemStorePath);
                        }

                        clientElem.IsDownloaded = true;
                        // The download is announced with an empty string on RscQueryInfoForDnld
                        // before the model flags change.
                        Messenger.Default.Send<string>("", MessageTokenType.RscQueryInfoForDnld);
                        modelProxy.IsDownload = true;
                        modelProxy.Enable = true;

                        // The downloaded template is loaded into the repository before progress is
                        // set to 100.
                        TemplateRepository.LoadDnldTpl(modelProxy);
                        modelProxy.DnldProgress = 100;
                    }
                    else
                    {
                        modelProxy.IsDownload = false;
                    }
                }
                catch (Exception ex)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.Message);
                    // Any exception is logged by message only and marks the template as not
                    // downloaded.
                    modelProxy.IsDownload = false;
                }
                finally
                {
                    // IsDownloading is cleared on success, failure and exception alike, which lets
                    // CanDoubleClickDnldExecute allow the download again.
                    modelProxy.IsDownloading = false;
                }
                return true;
            });
        }



    }
}
