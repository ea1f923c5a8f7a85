/*
 * Hosts the template editor window: it binds a player to a WinForms panel, attaches each clip view
 * model's select, edit and drop events to seeks and render commands sent through the shared
 * TemplateContext, and sets the isupdate flag after edits so that closing can offer to save. Two
 * template kinds are handled: "normal" (or an empty type) and "photoalbum". Photo-album projects
 * also copy text background images between a cache folder and the play folders, and store clip
 * texts in a serialized list. Build the window with a view model, which runs the parameterless
 * constructor first. Alternatively, call a parameterless instance's InitTplCreateInfo or
 * InitTplCreateInfo2 to assemble a new photo-album from fixed image sub-clips. Saving stops
 * TemplateProjectProcess, writes the project through ProjectManagerImpl and closes the window.
 */
using WelteTra.AppStart;
using WelteTra.Components;
using WelteTra.DialogViews;
using WelteTra.Modules.ExportModule;
using WelteTra.Modules.ResourceModule;
using WelteTra.Modules.ResourceModule.MyFiles.ViewModels;
using WelteTra.Modules.TemplateModule.ViewModels;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Interfaces;
using MovieMaker.Bll.Services;
using MovieMaker.Common;
using MovieMaker.Common.Base;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Model;
using MovieMaker.Common.Utls;
using MovieMaker.Feedback;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.Templates;
using MovieMaker.StoryTimeline;
using MovieMaker.StoryTimeline.Manage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace WelteTra.Modules.TemplateModule
{
    public partial class TemplateEditWindow :Window
    {
        /// <summary>
        /// Set to true when ListBoxItem_MouseMove starts a clip drag, and blocks a second drag
        /// until it is cleared. It is cleared by DropComplete, by a left-button release on the
        /// list, or at the end of a clip exchange.
        /// </summary>
        private bool m_isMoving;
        /// <summary>
        /// Set to false when a drag starts and to true by DropComplete on the UI thread.
        /// </summary>
        private bool m_dropComplete;
        /// <summary>
        /// Adorner layer of scrollViewer, held while a clip drag is in progress.
        /// ListStages_QueryContinueDrag calls Update on it, so it must be non-null during a drag
        /// out of listStages. DropComplete sets it back to null.
        /// </summary>
        private AdornerLayer mAdornerLayer;
        private DragDropAdorner m_adorner;
        /// <summary>
        /// Editor view model. It is assigned by the view-model constructor or by either
        /// InitTplCreateInfo method. Almost every handler dereferences it, so one of those paths
        /// must run before user interaction.
        /// </summary>
        private TemplateEditViewModel m_vm;

        /// <summary>
        /// 播放控制管理器
        /// </summary>
        IPlay PlayManager;

        /// <summary>
        /// 播放窗口句柄
        /// </summary>
        int m_playHandle;
        /// <summary>
        /// Its ProgressValue follows the player's current frame in
        /// PlayManager_OnPlayProgressChanged.
        /// </summary>
        public ProgressModel m_pBarModel = new ProgressModel();

        /// <summary>
        /// 设置音量队列
        /// </summary>
        EventQueue m_volumSetEventQueue;

        /// <summary>
        /// Only the back and close buttons read this flag, and they prompt to save only when it
        /// equals 1. It is set by clip edits, drags, music replacement and new-template creation,
        /// and it is reset to 0 only by the constructor. Closing with the Escape key skips the
        /// prompt.
        /// </summary>
        public int isupdate = 0;//判断是否做过修改，来判断是否保存
        private bool isUpdateOldProjectSave = false;//是否更新之前保存的工程

        /// <summary>
        /// Relative at first. For photo-album projects, the view-model constructor rebases it under
        /// the cache path plus the first clip's Html. Text background images are then copied into
        /// this folder and read from it by update_3d_content commands.
        /// </summary>
        private string PlayBgPath3d = @"3dphotoalbum\pic";
        /// <summary>
        /// Rebased in the same way as PlayBgPath3d. It receives the numbered bg_N.png images.
        /// </summary>
        private string bgPath3d= @"3dphoto\pic";

        /// <summary>
        /// Placeholder picture used as the resource of every sub-clip that InitTplCreateInfo and
        /// InitTplCreateInfo2 create, and the picture Button_Click_1 resets all sub-clips to.
        /// </summary>
        private string defaultPicPath = Path.Combine(PathUtils.AppPath, "Configs", "TP", "Basic", "Two Photos", "slot1.png");
        /// <summary>
        /// Audio file imported as the background track by both InitTplCreateInfo methods.
        /// </summary>
        private string defalutBgmPath= Path.Combine(PathUtils.AppPath, "Configs", "Templates", "Music", "Calm.wav");

        /// <summary>
        /// Operation log filled by the InitTplCreateInfo methods with the container multi-clip and
        /// the audio clip. btnCreatePhotoTpl_Click wraps it in a new project, so it stays empty
        /// unless one of those methods ran first.
        /// </summary>
        ProjectManagementModel.OperationLog m_log = new ProjectManagementModel.OperationLog();
        /// <summary>
        /// Shared setup for both construction paths. It sets the owner, resizes the player with its
        /// host, stops TemplateProjectProcess on close and clamps the window to the screen. For
        /// example, a 1400x900 window on a 1366x768 screen becomes 1366x768.
        /// </summary>
        public TemplateEditWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.isupdate = 0;
            // PlayManager stays null until the view-model constructor or an InitTplCreateInfo
            // method creates it, so early host resizes are ignored.
            wfHost.SizeChanged += (s, e) =>
            {
                if (this.PlayManager != null)
                {
                    this.PlayManager.ResizeWin((int)e.NewSize.Width, (int)e.NewSize.Height);
                }
            };
            // Runs for every instance. The view-model constructor adds TemplateEditWindow_Closed
            // as a second handler.
            this.Closed += (s, e) =>{
                TemplateProjectProcess.Instance.Stop();
            };
            // Lets mouse-wheel input over the stage list reach the outer scroll container.
            UseTheScrollViewerScrolling(listStages);
            System.Drawing.Size size = ScreenUtil.GetCurrentScreenSize(Application.Current.MainWindow, true); 
            if (size.Height < this.Height)
            {
                this.Height = size.Height;
            }
            if (size.Width < this.Width)
            {
                this.Width = size.Width;
            }
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.Info, string.Format("width:{0} height:{1}", Width, Height), null);
        }
        /// <summary>
        /// 删除对应文件
        /// </summary>
        /// <param name="path">路径</param>
        public void DeleteFile(string path)
        {
            if (Directory.Exists(path))
            {
                string[] childs = Directory.GetFileSystemEntries(path);
                foreach (var item in childs)
                {
                    if (File.Exists(item))
                    {
                        FileInfo fileInfo = new FileInfo(item);
                        if (fileInfo.IsReadOnly)
                        {
                            fileInfo.IsReadOnly = false;
                        }
                        File.Delete(item);
                    }
                    else
                    {
                        DeleteFile(item);
                    }
                }
                Directory.Delete(path, true);
            }
        }
        /// <summary>
        /// 复制遍历修改的文件
        /// </summary>
        /// <param name="sourePath"></param>
        /// <param name="newPath"></param>
        public void bgImgCopy3D(string sourePath,string newPath,string bgTextPath)
        {
            int pos = 0;
            for (int i = 0; i < m_vm.Stages.Count; i++)//场景
            {
                for (int j = 0; j < m_vm.Stages[i].Clips.Count; j++)//分镜
                {
                    if (m_vm.Stages[i].Clips[j].BoxModel.Html != "")
                    {
                        pos = m_vm.Stages[i].Clips[j].BoxModel.Index + 1;
                        File.Delete(Path.Combine(newPath, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg));
                        File.Delete(Path.Combine(bgTextPath, string.Format("bg_{0}.png", pos)));
                        File.Copy(Path.Combine(sourePath, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg), Path.Combine(newPath, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg));
                        File.Copy(Path.Combine(sourePath, string.Format("bg_{0}.png", pos)), Path.Combine(bgTextPath, string.Format("bg_{0}.png", pos)));
                    }
                }
            }
        }
        /// <summary>
        /// 修改的时候复制新文件
        /// </summary>
        /// <param name="soureBgPath"></param>
        /// <param name="sourePlayPath"></param>
        /// <param name="projectPath"></param>
        public void bgImgCopy3DToProject(string soureBgPath, string sourePlayPath, string projectPath)
        {
            int pos = 0;
            for (int i = 0; i < m_vm.Stages.Count; i++)//场景
            {
                for (int j = 0; j < m_vm.Stages[i].Clips.Count; j++)//分镜
                {
                    if (m_vm.Stages[i].Clips[j].BoxModel.Html != "")
                    {
                        pos = m_vm.Stages[i].Clips[j].BoxModel.Index + 1;
                        File.Delete(Path.Combine(projectPath, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg));
                        File.Delete(Path.Combine(projectPath, string.Format("bg_{0}.png", pos)));
                        File.Copy(Path.Combine(sourePlayPath, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg), Path.Combine(projectPath, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg));
                        File.Copy(Path.Combine(soureBgPath, string.Format("bg_{0}.png", pos)),Path.Combine(projectPath, string.Format("bg_{0}.png", pos)));
                    }
                }
            }
        }
        /// <summary>
        /// The order matters. The player is bound to playPanel's handle and size before PlayInfoVM
        /// is created around it. TemplateProjectProcess is started with the view model before m_vm
        /// is stored, and the clip event wiring below needs both PlayManager and m_vm.
        /// </summary>
        public TemplateEditWindow(TemplateEditViewModel tpEditVm) : this()
        {
             m_playHandle = (int)playPanel.Handle;
             PlayManager = new PlayManager(MovieMakerClient.TemplateContext, m_playHandle, playPanel.Width, playPanel.Height, "atsc_450p_25");
            tpEditVm.PlayInfoVM = new PlayInfoViewModel(PlayManager);
            TemplateProjectProcess.Instance.Start(tpEditVm);
            m_vm = tpEditVm;
            m_vm.ImportVideos.SynchronousData();
            // Requires at least one stage with one clip. The cache path and the first clip's Html
            // are joined with plain string concatenation, so one of them must supply the
            // separator. For example, Html "tplA" yields the cache path plus
            // "tplA\3dphotoalbum\pic".
            if (m_vm.ProjectModel.TplType == "photoalbum")
            {
                PlayBgPath3d = Path.Combine(PathUtils.CachePath + m_vm.Stages[0].Clips[0].BoxModel.Html, PlayBgPath3d);
                bgPath3d = Path.Combine(PathUtils.CachePath + m_vm.Stages[0].Clips[0].BoxModel.Html, bgPath3d);
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "PlayBgPath3d:" + PlayBgPath3d, null);
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, "bgPath3d:" + bgPath3d, null);
                //判斷是否第一次創建
                if (File.Exists(m_vm.ProjectModel.CppProjectSavePath))
                {
                    bgImgCopy3D(Path.Combine(PathUtils.RecentProjectsCachePath, m_vm.ProjectModel.Id), PlayBgPath3d, bgPath3d);
                    //获取文字资源
                   ReadTextXmlFile(Path.Combine(PathUtils.RecentProjectsCachePath, m_vm.ProjectModel.Id, "TextsXml"), m_vm.Stages);
                }
                else
                {
                    // First opening of a photo-album: each clip's FontBgImg in the play folder is
                    // overwritten with a copy of its FontInitBgImg from the same folder, which
                    // resets the text backgrounds to their initial images.
                    for (int i = 0; i < m_vm.Stages.Count; i++)//场景
                    {
                        for (int j = 0; j < m_vm.Stages[i].Clips.Count; j++)//分镜
                        {
                            if (m_vm.Stages[i].Clips[j].BoxModel.Html != "")
                            {
                                File.Delete(Path.Combine(PlayBgPath3d, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg));
                                File.Copy(Path.Combine(PlayBgPath3d, m_vm.Stages[i].Clips[j].BoxModel.FontInitBgImg), Path.Combine(PlayBgPath3d, m_vm.Stages[i].Clips[j].BoxModel.FontBgImg));
                            }
                        }
                    }
                }
            }
            // Set after the photo-album path and text fixups, so bindings see the restored Texts.
            DataContext = m_vm;
            this.listStages.QueryContinueDrag += this.ListStages_QueryContinueDrag;
            this.Closed += TemplateEditWindow_Closed;
            // Volume slider changes pass through this queue to VolumChangedHandler rather than
            // straight to the player.
            m_volumSetEventQueue = new EventQueue(VolumChangedHandler, 20);
            // Export stays disabled until the Loaded handler has replayed the timeline at the
            // panel's real size.
            btnExport.IsEnabled = false;
            this.Loaded += (ob, are) =>
            {
                PlayManager.RePlay(playPanel.Width, playPanel.Height, 0, false);
                btnExport.IsEnabled = true;
            };
           
            // Every clip receives the player and the editor view model. Only clips with
            // ContentInfo get a thumbnail and the three event handlers below.
            if (m_vm != null && m_vm.Stages != null)
            {
                foreach (StageViewModel item in m_vm.Stages)
                {
                    item.Clips.ForEach(a =>
                    {
                        a.PlayManager = PlayManager;
                        a.SetTpEditVm(m_vm);
                        if (a.ContentInfo != null)
                        {
                            a.SetImg(a.ContentInfo);
                            // Selecting a clip moves playback to its first frame,
                            // ContentInfo.Start + OffsetFrame. For example, 100 + 10 seeks to
                            // frame 110. The seek is skipped when the player is already there.
                            // Playback pauses, seeks paused, and resumes from that frame only if
                            // it was playing before.
                            a.CheckedChanged += (clipVm) =>
                            {
                                if (!clipVm.Checked)
                                {
                                    return;
                                }
                                if (PlayManager != null)
                                {
                                    int start = clipVm.ContentInfo.Start + clipVm.OffsetFrame;
                                    int currentFrameNo = PlayManager.CurrentFrameNo;
                                    if (start == currentFrameNo)
                                    {
                                        return;
                                    }
                                    PlayStatus state = PlayManager.Status;
                                    PlayManager.Pause();

                                    PlayManager.Seek(start, MovieCommand.pause);

                                    if (state == PlayStatus.playing)
                                    {
                                        PlayManager.Play(start);
                                    }
                                }
                            };
                            // Runs after a clip edit. The clip's start frame is computed the same
                            // way as on selection, and the edit marks the project modified.
                            a.AfterHandler += (clipVm,types) =>
                            {
                                if (PlayManager != null)
                                {
                                    int currentFrame = clipVm.ContentInfo.Start + clipVm.OffsetFrame;
                                    if (clipVm.TplEidtVm.ProjectModel.TplType=="photoalbum")//3D照片墙avformat
                                    {
                                        //联动更新文本
                                        if (!string.IsNullOrEmpty(clipVm.BoxModel.UpdateFontReplayId))
                                        {
                                            // Photo-album layouts hold a single stage.
                                            // SingleOrDefault throws if there is more than one
                                            // stage, or more than one other clip with the same
                                            // UpdateFontReplayId. The partner clip, matched by a
                                            // different ID, receives this clip's Texts.
                                            var upWordModel = m_vm.Stages.Select(_stage => _stage).SingleOrDefault().Clips.Where(clip => clip.BoxModel.ID != clipVm.BoxModel.ID && clip.BoxModel.UpdateFontReplayId == clipVm.BoxModel.UpdateFontReplayId).SingleOrDefault();
                                            if (upWordModel != null)
                                            {
                                                upWordModel.BoxModel.Texts = clipVm.BoxModel.Texts;
                                            }
                                        }
                                        // A non-empty edit type also refreshes the text background
                                        // element on the render side. A null value passes this
                                        // test as well.
                                        if (types != "")
                                        {
                                            // 修改背景底框
                                            string replayId = "0";
                                            string mediPath = "file:///";
                                            mediPath += Path.Combine(PlayBgPath3d, clipVm.BoxModel.FontBgImg);
                                            replayId = clipVm.BoxModel.UpdateFontReplayId;
                                            Update3DBGContent content = new Update3DBGContent("Scene_"+replayId + "_TextBg", mediPath);
                                            string command = CommandBuilder.BuildCommand(MovieCommand.update_3d_content, content);
                                            MovieMakerClient.TemplateContext.SendCommand(command);
                                        }
                                        // The seek always happens on this path, even if the player
                                        // is already on that frame, so the edited content is
                                        // redrawn.
                                        PlayManager.Seek(currentFrame, MovieCommand.pause);
                                        m_vm.PlayInfoVM.PlayProgress = currentFrame;                          
                                        PlayManager.ResizeWin(playPanel.Width, playPanel.Height);//刷新播放窗口容器大小
                                        isupdate = 1;
                                    }
                                    else
                                    {
                                        //模板
                                        isupdate = 1;
                                        // Normal templates resize to refresh the view, then skip
                                        // the seek when the player is already on the clip's start
                                        // frame.
                                        PlayManager.ResizeWin(playPanel.Width, playPanel.Height);
                                        if (currentFrame == PlayManager.CurrentFrameNo)
                                        {
                                            return;
                                        }
                                        PlayManager.Seek(currentFrame, MovieCommand.pause);
                                    }
                                }

                            };
                            // The exchange variant depends on the template type. Photo-album clips
                            // are sub-clips of one multi-clip, while normal clips are altered
                            // individually.
                            a.DropCompleted += (sourceObj, destObj, allowExchange) =>
                            {
                                if (m_vm.ProjectModel.TplType == "photoalbum")//3D照片墙avformat
                                {
                                    ExchangeClipAdpter(sourceObj, destObj, allowExchange);
                                }
                                else
                                {
                                    ExchangeClip(sourceObj, destObj, allowExchange);
                                }
                            };
                            
                        }
                    });
                }
            }
        }
        /// <summary>
        /// 保存工程
        /// </summary>
        private void SaveProject()//3dphoto
        {
            TemplateEditViewModel tevm = this.DataContext as TemplateEditViewModel;
            if (tevm == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(tevm.ProjectModel.TplType) || tevm.ProjectModel.TplType == "normal")
            {
                SaveNormalProject(tevm);
            }
            else if (tevm.ProjectModel.TplType == "photoalbum")
            {
                Save3DPhotoProject(tevm);
            }
        }

        /// <summary>
        /// 保存3D照片墙工程
        /// </summary>
        /// <param name="vm"></param>
        private void Save3DPhotoProject(TemplateEditViewModel vm)
        {
            var stages = vm.Stages;
            for (int i = 0; i < stages.Count; i++)
            {
                for (int j = 0; j < stages[i].Clips.Count; j++)
                {
                    // Clip position j is used as the sub-clip index, so clip order within the
                    // stage must match SubClips order.
                    if(stages[i].Clips[j].OldImgSource!="")
                    {
                        vm.AddMultContent.SubClips[j].RawModel.ThumImagePath = stages[i].Clips[j].OldImgSource;
                    }
                }
            }
            ProjectManagementModel model = new ProjectManagementModel();
            ProjectManagementModel.OperationLog log = new ProjectManagementModel.OperationLog();
            // The container takes its raw model from the first sub-clip, matching how
            // InitTplCreateInfo sets it.
            vm.AddMultContent.RawModel = vm.AddMultContent.SubClips.FirstOrDefault().RawModel;
            log._videos.Add(vm.AddMultContent);

            // Audio, filters and default audio are carried over from the first existing operation
            // log. Only the video entry is rebuilt from current state.
            if (vm.ProjectModel != null && vm.ProjectModel._OperationLogs.Count > 0)
            {
                ProjectManagementModel.OperationLog tempProject = vm.ProjectModel._OperationLogs.FirstOrDefault();
                if (tempProject._Audios != null)
                {
                    log._Audios.AddRange(tempProject._Audios);
                }
                if (tempProject._filters != null)
                {
                    log._filters.AddRange(tempProject._filters);
                }
                if (tempProject._DefaultAudio != null)
                {
                    log._DefaultAudio = tempProject._DefaultAudio;
                }
            }
            model._OperationLogs.Add(log);
            model.TplType = "photoalbum";
            model.Type = "Movie Template";
            model.XmlFile = vm.ProjectModel.XmlFile;
            ProjectManagerImpl pm = new ProjectManagerImpl();
            pm.CurrentProject = model;
            // No save file yet means a new project. The user picks a .tpl path and an empty file
            // is created there.
            if (!File.Exists(m_vm.ProjectModel.CppProjectSavePath))
            {
                string filePath = FileOpration.SaveFileByCommDialog("", "Project File|*.tpl", "Save Project", "", ".tpl");
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }
                File.Create(filePath).Close();
                pm.CurrentProject.SavePath = filePath;
            }
            else
            {
                pm.CurrentProject.SavePath = m_vm.ProjectModel.SavePath;
                pm.CurrentProject.Id = m_vm.ProjectModel.Id;
                isUpdateOldProjectSave = true;
            }
            //播放器停掉
            TemplateProjectProcess.Instance.Stop();
            bool isSucceeded = pm.SaveProject(pm.CurrentProject.SavePath, MovieMakerClient.TemplateContext);
            SingletonBase<UserOperateDataService>.Instance.GeneralOperate("SaveProject", "SaveProject:" + pm.CurrentProject.SavePath, false);
            //copy 文件目录到工程
            if (Directory.Exists(Path.Combine(PathUtils.RecentProjectsCachePath, pm.CurrentProject.Id)))
            {
                bgImgCopy3DToProject(bgPath3d, PlayBgPath3d, Path.Combine(PathUtils.RecentProjectsCachePath, pm.CurrentProject.Id));
                CreateTextXmlFile(Path.Combine(PathUtils.RecentProjectsCachePath, pm.CurrentProject.Id, "TextsXml"), stages);
            }
            // A failed save is only written to the console. The window closes either way.
            if (!isSucceeded)
            {
                Console.WriteLine(" >> 保存3D照片墙工程失败");
            }
            this.Close();
        }
        /// <summary>
        /// 创建Text资源Xml
        /// </summary>
        /// <param name="path"></param>
        /// <param name="Stages"></param>
        public void CreateTextXmlFile(string path, System.Collections.ObjectModel.ObservableCollection<StageViewModel> Stages)
        {
            List<Text> textlist = new List<Text>();
            for (int i = 0; i < Stages.Count; i++)
            {
                for (int j = 0; j < Stages[i].Clips.Count; j++)
                {
                    if(Stages[i].Clips[j].BoxModel!=null)
                    {
                        textlist.AddRange(Stages[i].Clips[j].BoxModel.Texts);
                    }
                   
                }
            }
            ISerializer serilizer = SerializerFactory.GetSerilizer(SerializerProviderType.DataJson);
            if (serilizer != null)
            {
                serilizer.Serialize(textlist, path);
            }
        }
        /// <summary>
        /// 加载Text资源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="Stages"></param>
        public void ReadTextXmlFile(string path, System.Collections.ObjectModel.ObservableCollection<StageViewModel> Stages)
        {
            ISerializer serilizer = SerializerFactory.GetSerilizer(SerializerProviderType.DataJson);

            if (serilizer != null)
            {
                var textlist = serilizer.DeSerialize<List<Text>>(path);
                if(textlist!=null && textlist.Count>0)
                {
                    foreach (StageViewModel item in Stages)
                    {
                        foreach (var clip in item.Clips)
                        {
                            var fontlist = textlist.Where(t => t.ClipID == clip.ID)?.ToList();
                            if (fontlist != null && fontlist.Count > 0)
                            {
                                clip.BoxModel.Texts = fontlist;
                            }
                        }
                    }
                }               
            }
        }
        /// <summary>
        /// 保存普通模型的工程
        /// </summary>
        private void SaveNormalProject(TemplateEditViewModel vm)
        {

            ProjectManagementModel model = new ProjectManagementModel();
            ProjectManagementModel.OperationLog log = new ProjectManagementModel.OperationLog();
            log._videos.AddRange(vm.ImportVideos);
            if (vm.ProjectModel != null)
            {
                ProjectManagementModel.OperationLog tempProject = vm.ProjectModel._OperationLogs.FirstOrDefault();
                if (tempProject._Audios != null)
                {
                    log._Audios.AddRange(tempProject._Audios);
                }
                if (tempProject._filters != null)
                {
                    log._filters.AddRange(tempProject._filters);
                }
                if (tempProject._DefaultAudio != null)
                {
                    log._DefaultAudio = tempProject._DefaultAudio;
                }
            }
            model._OperationLogs.Add(log);
            model.TplType = "normal";
            model.Type = "Movie Template";
            model.XmlFile = vm.ProjectModel.XmlFile;
            ProjectManagerImpl pm = new ProjectManagerImpl();
            pm.CurrentProject = model;
            if (!File.Exists(m_vm.ProjectModel.CppProjectSavePath))
            {
                string filePath = FileOpration.SaveFileByCommDialog("", "Project File|*.tpl", "Save Project", null, ".tpl");
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }
                pm.CurrentProject.SavePath = filePath;
            }
            else
            {
                pm.CurrentProject.SavePath = m_vm.ProjectModel.SavePath;
                pm.CurrentProject.Id = m_vm.ProjectModel.Id;
                isUpdateOldProjectSave = true;
            }
            //播放器停掉
            TemplateProjectProcess.Instance.Stop();
            bool isSucceeded = pm.SaveProject(pm.CurrentProject.SavePath, MovieMakerClient.TemplateContext);
            SingletonBase<UserOperateDataService>.Instance.GeneralOperate("SaveProject", "SaveProject:" + pm.CurrentProject.SavePath, false);
            if (!isSucceeded)
            {
                Console.WriteLine(">>保存普通模板工程失败");
            }
            this.Close();
        }
        #region Funtions
        private void PlayManager_OnPlayStatusChanged(object sender, PlayStatus e)
        {
        }

        /// <summary>
        /// Player progress may arrive off the UI thread, so all control updates are marshalled
        /// through Dispatcher.Invoke. A reported total of "00:00:00.01" is shown as zero. When the
        /// total is 0 frames, only the time texts update.
        /// </summary>
        private void PlayManager_OnPlayProgressChanged(object sender, PlayProgressInfo e)
        {
            this.Dispatcher.Invoke(() =>
            {
                pBarPro.Maximum = e.TotalFrameNo;
                m_pBarModel.ProgressValue = e.CurrentFrameNo;
                String CurrentTime = e.CurrentTimeStr;
                String TotalTime = e.TotalTimeStr;
                if (TotalTime == "00:00:00.01") TotalTime = "00:00:00.00";

                if (e.TotalFrameNo == 0)
                {
                    txtCurrentTime.Text = CurrentTime;
                    txtTotalTime.Text = TotalTime;
                    return;
                }
                // After a forward drag (moveParam > 0), the bar keeps the dragged position until
                // the player reports a frame at or past it, or one behind it by no more than the
                // reports counted since. Only then does the bar follow the player again and the
                // flag clear.
                if (moveParam > 0)
                {

                    if (e.CurrentFrameNo >= this.pBarPro.Value)
                    {
                        this.pBarPro.Value = e.CurrentFrameNo;        // "拖拽播放"线程恢复原始播放过程
                        moveParam = 0;
                    }
                    else
                    {
                        // For example, after a forward drag to frame 300, a report of 290 makes
                        // count 1, and 10 > 1 keeps the bar at 300. Later lagging reports raise
                        // count until the gap is no larger than count.
                        count++;
                        if (this.pBarPro.Value - e.CurrentFrameNo <= count)     // 当"拖拽播放"距离大于播放器返回的真正播放信息
                        {
                            this.pBarPro.Value = e.CurrentFrameNo;    // "拖拽播放"线程恢复原始播放过程
                            moveParam = 0;
                            count = 0;
                        }
                    }
                }
                else if (moveParam < 0)//拖动进度x
                {

                    if (e.CurrentFrameNo <= this.pBarPro.Value)
                    {
                        this.pBarPro.Value = e.CurrentFrameNo;  // "拖拽播放"线程恢复原始播放过程
                        moveParam = 0;
                    }
                    else
                    {
                        count++;
                        if (e.CurrentFrameNo - this.pBarPro.Value <= count)     // 当"拖拽播放"距离大于播放器返回的真正播放信息
                        {
                            this.pBarPro.Value = e.CurrentFrameNo;     // "拖拽播放"线程恢复原始播放过程
                            moveParam = 0;
                            count = 0;
                        }
                    }
                }
                else
                {
                    this.pBarPro.Value = e.CurrentFrameNo;
                }
                try
                {

                    txtCurrentTime.Text = CurrentTime;
                    txtTotalTime.Text = TotalTime;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }
        /// <summary>
        /// Counts lagging progress reports since the last drag. It is reset to 0 only when a
        /// lagging report falls within the count. Catching up through the direct comparison leaves
        /// it unchanged.
        /// </summary>
        int count = 0;
        /// <summary>
        /// 设置音量事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void VolumChangedHandler(object sender, object arg)
        {
            if (PlayManager == null)
            {
                return;
            }
            RoutedPropertyChangedEventArgs<double> evt = arg as RoutedPropertyChangedEventArgs<double>;
            if (evt == null)
            {
                return;
            }
            double volumeSliderValue = evt.NewValue;
            m_lastVolum = volumeSliderValue;

            double value = volumeSliderValue / 100.0;
            if (PlayManager.SetVolume(value))
            {
                // Reaching 0 while already muted means the mute button drove the slider. The old
                // value is then kept so unmuting can restore it. For example, mute at 70 stores
                // 70. A slider dragged to 0 by hand stores 0, and the unmute click then does
                // nothing.
                if (m_lastVolum == 0)
                {
                    if (m_isMute)
                    {
                        m_lastVolum = evt.OldValue;
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        btnMuteVolumSet.Visibility = Visibility.Visible;
                        btnVolumSet.Visibility = Visibility.Collapsed;
                    });
                    m_isMute = true;
                }
                else if (m_lastVolum > 0)
                {
                    if (m_isMute)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            btnVolumSet.Visibility = Visibility.Visible;
                            btnMuteVolumSet.Visibility = Visibility.Collapsed;
                        });
                        m_isMute = false;

                    }
                }
            }
        }
        /// <summary>
        /// 窗口关闭处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateEditWindow_Closed(object sender, EventArgs e)
        {
            if (PlayManager != null && PlayManager.Status != PlayStatus.close)
            {//清除播放器
                PlayManager.Stop();
            }
            GC.Collect();
        }

        /// <summary>
        /// Keeps the drag adorner following the pointer. Because it is called on every drag query,
        /// mAdornerLayer must already be set when a drag starts from listStages.
        /// </summary>
        private void ListStages_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            mAdornerLayer.Update();
        }
        /// <summary>
        /// 交换Clip
        /// </summary>
        /// <param name="source">拖拽的对象</param>
        /// <param name="dest">目标对象</param>
        private void ExchangeClip(ClipViewModel source, ClipViewModel dest, bool allowExchange)
        {
            // Adorner cleanup runs on its own task. DropComplete posts its work to the UI thread,
            // so it does not wait for the exchange.
            Task.Run(() =>
            {
                DropComplete();
            });

            Task.Run(() =>
            {
                if (!allowExchange)
                {
                    //提示
                    this.Dispatcher.Invoke(() =>
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                        });
                    });
                    return;
                }
                //同步交换MLT数据
                if (source == null || dest == null)
                {
                    return;
                }
                // Slot lengths come from the template's In and Out, which are inclusive. For
                // example, In "0" and Out "74" give 75 frames, so the new content runs from 0 to
                // 74.
                int sourceLength = int.Parse(source.TpContentInfo.Out) - int.Parse(source.TpContentInfo.In) + 1;
                int destLength = int.Parse(dest.TpContentInfo.Out) - int.Parse(dest.TpContentInfo.In) + 1;

                string resourceSource = source.ContentInfo.Resource;
                MaterialModel sourceRaw = source.ContentInfo.RawModel;

                string resourceDest = dest.ContentInfo.Resource;
                MaterialModel destRaw = dest.ContentInfo.RawModel;
                source.ContentInfo.Resource = resourceDest;
                source.ContentInfo.In = "0";
                source.ContentInfo.Out = (sourceLength - 1).ToString();
                source.ContentInfo.RawModel = destRaw;
                // Pictures use the "freeimage" service and everything else uses "avformat".
                source.ContentInfo.MltService = source.ContentInfo.RawModel.Category == MediaType.Pictures ? "freeimage" : "avformat";

                dest.ContentInfo.Resource = resourceSource;
                dest.ContentInfo.In = "0";
                dest.ContentInfo.Out = (destLength - 1).ToString();
                dest.ContentInfo.RawModel = sourceRaw;
                dest.ContentInfo.MltService = dest.ContentInfo.RawModel.Category == MediaType.Pictures ? "freeimage" : "avformat";

                // The two clips' IsUserImport flags are swapped, and trimming is allowed only on
                // clips that now hold video.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var temp = source.IsUserImport;
                    source.IsUserImport = dest.IsUserImport;
                    dest.IsUserImport = temp;
                    source.CanTrim = source.ContentInfo.RawModel.Category == MediaType.Videos;
                    dest.CanTrim = dest.ContentInfo.RawModel.Category == MediaType.Videos;
                    source.SetImg(source.ContentInfo);
                    dest.SetImg(dest.ContentInfo);
                }));


                List<IAction> actions = new List<IAction>();
                actions.Add(new MovieMaker.Models.JsonModels.JsonActionBase(MovieCommand.alter_clip, source.ContentInfo));
                actions.Add(new MovieMaker.Models.JsonModels.JsonActionBase(MovieCommand.alter_clip, dest.ContentInfo));
                source.TplEidtVm.ImportVideos.SynchronousData();
                string command = CommandBuilder.BuildMultActionCommand(actions);

                if (MovieMakerClient.TemplateContext.SendCommand(command))
                {
                    PlayManager.Seek(source.ContentInfo.Start, MovieCommand.pause);
                    source.Checked = true;
                }
                m_isMoving = false;
            });
        }

        /// <summary>
        /// 交换Clip适配器
        /// </summary>
        /// <param name="source">拖拽的对象</param>
        /// <param name="dest">目标对象</param>
        private void ExchangeClipAdpter(ClipViewModel source, ClipViewModel dest, bool allowExchange)
        {

            Task.Run(() =>
            {
                DropComplete();
            });
            Task.Run(() =>
            {
                // A refused exchange shows a message dialog on the UI thread, and no data changes.
                if (!allowExchange)
                {
                    //提示
                    this.Dispatcher.Invoke(() =>
                    {
                        SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                        {
                            Buttons = ButtonType.OK,
                            DialogMessage = "The slice is not long enough."
                        });
                    });
                    return;
                }
                //同步交换MLT数据
                if (source == null || dest == null)
                {
                    return;
                }
                int sourceLength = int.Parse(source.TpContentInfo.Out) - int.Parse(source.TpContentInfo.In) + 1;
                int destLength = int.Parse(dest.TpContentInfo.Out) - int.Parse(dest.TpContentInfo.In) + 1;
                string resourceSource = source.ContentInfo.Resource;
                MaterialModel sourceRaw = source.ContentInfo.RawModel;

                string resourceDest = dest.ContentInfo.Resource;
                MaterialModel destRaw = dest.ContentInfo.RawModel;
                source.ContentInfo.Resource = resourceDest;
                source.ContentInfo.In = "0";
                source.ContentInfo.Out = (sourceLength - 1).ToString();
                source.ContentInfo.RawModel = destRaw;
                (source.ContentInfo as AddMultClipContent.SubClip).Profile.Width = destRaw.Width;
                (source.ContentInfo as AddMultClipContent.SubClip).Profile.Height = destRaw.Height;
                source.ContentInfo.MltService = source.ContentInfo.RawModel.Category == MediaType.Pictures ? "freeimage" : "avformat";
                (source.ContentInfo as AddMultClipContent.SubClip).Type = source.ContentInfo.RawModel.Category == MediaType.Pictures ? "image" : "video";

                dest.ContentInfo.Resource = resourceSource;
                dest.ContentInfo.In = "0";
                dest.ContentInfo.Out = (destLength - 1).ToString();
                dest.ContentInfo.RawModel = sourceRaw;
                (dest.ContentInfo as AddMultClipContent.SubClip).Profile.Width = sourceRaw.Width;
                (dest.ContentInfo as AddMultClipContent.SubClip).Profile.Height = sourceRaw.Height;
                dest.ContentInfo.MltService = dest.ContentInfo.RawModel.Category == MediaType.Pictures ? "freeimage" : "avformat";
                (dest.ContentInfo as AddMultClipContent.SubClip).Type = dest.ContentInfo.RawModel.Category == MediaType.Pictures ? "image" : "video";

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var temp = source.IsUserImport;
                    source.IsUserImport = dest.IsUserImport;
                    dest.IsUserImport = temp;
                    source.CanTrim = source.ContentInfo.RawModel.Category == MediaType.Videos;
                    dest.CanTrim = dest.ContentInfo.RawModel.Category == MediaType.Videos;
                    source.SetImg(source.ContentInfo);
                    dest.SetImg(dest.ContentInfo);
                })
                );
                // Only the two changed sub-clips are listed, together with the container and index
                // 0.
                AlterMultiClipContent content = new AlterMultiClipContent(m_vm.AddMultContent, 0, new List<AddMultClipContent.SubClip>() {
                    source.ContentInfo as AddMultClipContent.SubClip,
                    dest.ContentInfo as AddMultClipContent.SubClip
                });
                string multActionOne = CommandBuilder.BuildCommand(MovieCommand.alter_multi_clip, content);
                if (!MovieMakerClient.TemplateContext.SendCommand(multActionOne))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                        {
                            Buttons = ButtonType.OK,
                            DialogMessage = "Modify slice failed."
                        });
                    });
                    return;
                }
                // Unlike ExchangeClip, these steps run only after the command has succeeded.
                source.TplEidtVm.ImportVideos.SynchronousData();
                PlayManager.Seek(source.ContentInfo.Start, MovieCommand.pause);
                source.Checked = true;
                m_isMoving = false;

                source.CutBgImg(source.TpContentInfo.ID, source.ContentInfo.Resource, (source.ContentInfo as AddMultClipContent.SubClip).Type, 2);//只调用一次自动更新
                dest.CutBgImg(dest.TpContentInfo.ID, dest.ContentInfo.Resource, (dest.ContentInfo as AddMultClipContent.SubClip).Type, 2);//只调用一次自动更新

            });
        }
        /// <summary>
        /// 拖拽目标对象取消
        /// </summary>
        private void DropComplete()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (m_adorner != null && mAdornerLayer != null)
                {
                    mAdornerLayer.Remove(m_adorner);
                }
                mAdornerLayer = null;
                m_dropComplete = true;
                m_isMoving = false;
            }));

        }

        /// <summary>
        /// ListBox的MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_isMoving = false;
        }
        #endregion

        #region UI operate events

        /// <summary>
        /// 保存工程按钮的Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLast_Click(object sender, RoutedEventArgs e)
        {
            GC.Collect();

             if (isupdate == 1)
             {
                DialogOptions options = new DialogOptions();
                options.Buttons = ButtonType.YesNo;
                options.DialogMessage = "The project has been modified. Do you want to save the changes?";
                bool? result = SingletonBase<DialogService>.Instance.ShowMessageDialog(options);
                if (!result.HasValue)
                {
                    e.Handled = true;
                }
                else
                {
                    if (result.HasValue && result.Value)
                    {
                        SaveProject();
                    }
                    if (result.HasValue && !result.Value) { this.Close(); }
                }
            }
             else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Pauses playback, then on a worker task switches every text filter to its fullscreen
        /// HTML. It then opens the export dialog on the UI thread with progress updates unhooked.
        /// When the dialog finishes, the filters are switched back to the normal HTML in the same
        /// way.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            if (PlayManager.Status != PlayStatus.paused)
            {
                PlayManager.Pause();
            }

            this.m_vm.PlayInfoVM.IsPlayEnable = false;
            this.m_vm.PlayInfoVM.IsPauseEnable = false;
            try
            {
                loadingBorder.Visibility = Visibility.Visible;
                // The continuations use no options, so the export dialog opens even if
                // UpdateTextCommand throws. The surrounding try only covers scheduling the work.
                Task.Factory.StartNew(() =>
                {
                    UpdateTextCommand(true);
                }).ContinueWith(t =>
                {

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        loadingBorder.Visibility = Visibility.Collapsed;
                        ((PlayInfoViewModel)(this.m_vm.PlayInfoVM)).UnHookPlayProgressChanged();
                        this.Cursor = Cursors.Arrow;
                        ExprotFromWPF m_ExprotW = new ExprotFromWPF(new ExportFromWPFVM(PlayManager, MovieMakerClient.TemplateContext), this);
                        SystemState.IsExporting = true;
                        m_ExprotW.ShowDialog(result =>
                        {
                            ((PlayInfoViewModel)(this.m_vm.PlayInfoVM)).HookPlayProgressChanged();
                            SystemState.IsExporting = false;
                            loadingBorder.Visibility = Visibility.Visible;
                            Task.Factory.StartNew(() =>
                            {
                                UpdateTextCommand(false);
                            }).ContinueWith(k =>
                            {
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    loadingBorder.Visibility = Visibility.Collapsed;


                                }));
                            });

                        });
                    }));
                });


            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
            finally
            {
                this.m_vm.PlayInfoVM.IsPlayEnable = true;
                this.m_vm.PlayInfoVM.IsPauseEnable = true;
            }
        }

        /// <summary>
        /// Rebuilds each text filter of the first operation log with a new HTML resource. For
        /// example, ID "f1" with isFullScreen gives "f1_fullscreen.HTML" under TempFilesCachPath,
        /// and "f1.HTML" otherwise. A remove action and an add action per filter go out in one
        /// batch. With no filters, nothing is sent.
        /// </summary>
        public void UpdateTextCommand(bool isFullScreen)
        {
            //恢复html为原始状态
            TrackFilters filterList = m_vm.ProjectModel._OperationLogs.FirstOrDefault()?._filters ?? new TrackFilters();
            string htmlSuffix = isFullScreen ? "_fullscreen" : "";
            List<IAction> actions = new List<IAction>();
            foreach (AddFilterContent filter in filterList)
            {
                if (filter != null)
                {
                    DeleteFilterContent filterContent = new DeleteFilterContent()
                    {
                        FilterID = filter.ID,
                        Index = -1,
                        TrackID = filter.TrackID
                    };
                    // This changes the filter stored in the project log, so a later save keeps
                    // whichever resource was set last.
                    filter.Property["resource"] = Path.Combine(PathUtils.TempFilesCachPath, filter.ID + htmlSuffix + ".HTML");
                    IAction delAction = new JsonActionBase(MovieCommand.remove_filter, filterContent);
                    actions.Add(delAction);
                    IAction addAction = new JsonActionBase(MovieCommand.add_filter, filter);
                    actions.Add(addAction);
                } 
            }
            if(actions.Count>0)
            {
                string multActionOne = CommandBuilder.BuildMultActionCommand(actions);
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Debug, multActionOne, null);
                MovieMakerClient.TemplateContext.SendCommand(multActionOne);
            }
        }

        /// <summary>
        /// Toggles mute. Unmuting restores m_lastVolum but does nothing when it is 0. Muting sets
        /// the slider to 0, and VolumChangedHandler then applies the change.
        /// </summary>
        private void btnVolumSet_Click(object sender, RoutedEventArgs e)
        {
            if (PlayManager == null)
            {
                return;
            }
            if (m_isMute)
            {
                if (m_lastVolum != 0)
                {
                    m_isMute = false;
                    sliderVolum.Value = m_lastVolum;
                    btnVolumSet.Visibility = Visibility.Visible;
                    btnMuteVolumSet.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                m_isMute = true;
                btnMuteVolumSet.Visibility = Visibility.Visible;
                btnVolumSet.Visibility = Visibility.Collapsed;
                sliderVolum.Value = 0;
            }
        }

        /// <summary>
        /// Value changes that arrive before the queue exists, such as those during
        /// InitializeComponent, are marked handled and dropped.
        /// </summary>
        private void sliderVolum_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_volumSetEventQueue == null)
            {
                e.Handled = true;
                return;
            }
            m_volumSetEventQueue.OnHandler(sender, e);
        }

        /// <summary>
        /// Volume to restore on unmute, in slider units, which range from 0 to 100.
        /// </summary>
        double m_lastVolum;
        bool m_isMute;
        /// <summary>
        /// 恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            int progressValue = (int)pBarPro.Value;
            if (PlayManager.CurrentFrameNo != progressValue)
            {
                PlayManager.Seek(progressValue, MovieCommand.pause);
            }
            pBarPro.Value = progressValue;
        }

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
        }

        private void listTpls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Direction of the last progress-bar drag: 1 forward, -1 backward, 0 none. It is set by
        /// pBarPro_MouseMove and cleared by the progress handler once the player catches up.
        /// </summary>
        int moveParam = 0;



        /// <summary>
        /// 资源销毁
        /// </summary>
        internal void Dispose()
        {
            //移除播放器
            MovieMakerClient.TemplateContext.Close();
            // The template context is closed first, then the hosted player control is disposed and
            // released, and the bindings are detached.
            WinHost.Dispose();
            WinHost = null;
            this.DataContext = null;

        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        /// <summary>
        /// Same save prompt as btnLast_Click, without the forced collection.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (isupdate == 1)
            {
                DialogOptions options = new DialogOptions();
                options.Buttons = ButtonType.YesNo;
                options.DialogMessage = "The project has been modified. Do you want to save the changes?";
                bool? result = SingletonBase<DialogService>.Instance.ShowMessageDialog(options);
                if (!result.HasValue)
                {
                    e.Handled = true;
                }
                else
                {
                    if (result.HasValue && result.Value)
                    {
                        SaveProject();
                    }
                    if (result.HasValue && !result.Value) { this.Close(); }
                }
            }
            else
            {
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// A drag starts only while the left button is pressed, no drag is already running, the
        /// source is a RadioButton bound to a replaceable clip, and the pointer no longer hits the
        /// button's own hit-testable area. Playback pauses, a drag adorner is added over
        /// scrollViewer, and DoDragDrop carries the ClipViewModel.
        /// </summary>
        private void ListBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                e.Handled = true;
                return;
            }
            if (m_isMoving)
            {
                e.Handled = true;
                return;
            }
            RadioButton radioButton = e.OriginalSource as RadioButton;
            if (radioButton == null)
            {
                e.Handled = true;
                return;
            }
            ClipViewModel clipVm = radioButton.DataContext as ClipViewModel;
            if (clipVm == null || !clipVm.CanReplace)
            {
                e.Handled = true;
                return;
            }

            Point p = e.GetPosition(radioButton);
            if (radioButton.InputHitTest(p) != null)
            {
                e.Handled = true;
                return;
            }
            m_isMoving = true;
            if (PlayManager.Status == PlayStatus.playing)
            {
                PlayManager.Pause();
            }
            Point p2 = e.GetPosition(listStages);
            // This returns with m_isMoving still true and no adorner. The lock stays until the
            // mouse button is released over the list.
            if (VisualTreeHelper.HitTest(listStages, p2) == null)
            {
                return;
            }
            m_adorner = new DragDropAdorner(radioButton);
            mAdornerLayer = AdornerLayer.GetAdornerLayer(scrollViewer);
            mAdornerLayer.Add(m_adorner);
            m_dropComplete = false;

            // DoDragDrop blocks until the drop ends. Cleanup and the modified flag therefore
            // follow every drag, including a cancelled one.
            DragDrop.DoDragDrop(radioButton, clipVm, DragDropEffects.Move);
            DropComplete();
            isupdate = 1;
        }

        /// <summary>
        /// A clip dragged by ListBoxItem_MouseMove dropped on another clip: the target raises
        /// DropCompleted, which exchanges the two.
        /// </summary>
        private void ClipRadioButton_Drop(object sender, DragEventArgs e)
        {
            // Both the target's DataContext and the dragged data must be ClipViewModel. Otherwise
            // the drop is ignored, although the event is still marked handled.
            ClipViewModel dest = (sender as FrameworkElement)?.DataContext as ClipViewModel;
            ClipViewModel source = e.Data.GetData(typeof(ClipViewModel)) as ClipViewModel;
            if (dest != null && source != null)
            {
                dest.Drop(source);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Restarts playback from frame 0 at the panel's current size.
        /// </summary>
        private void replay_Click(object sender, RoutedEventArgs e)
        {
            PlayManager.RePlay(playPanel.Width, playPanel.Height, 0, false);
        }

        /// <summary>
        /// Drags the borderless window by its header. Any exception from DragMove, which throws
        /// when the left button is not pressed, is ignored.
        /// </summary>
        private void headerRow_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 改变播放窗口大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playPanel_SizeChanged(object sender, EventArgs e)
        {
            if (PlayManager == null || !IsLoaded)
            {
                return;
            }
            PlayManager.ResizeWin(playPanel.Width, playPanel.Height);
        }

        /// <summary>
        /// Seeks to the bar position when a slider drag ends, without comparing frames first.
        /// </summary>
        private void sldProgress_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            int value = (int)pBarPro.Value;

            PlayManager.Seek(value, MovieCommand.pause);
        }

        /// <summary>
        /// While the button is held, each move seeks to the bar's value and records the direction
        /// for the progress handler. For example, a bar at 250 with the player at 200 sets
        /// moveParam to 1. Equal positions set it to 0 and skip the seek.
        /// </summary>
        private void pBarPro_MouseMove(object sender, MouseEventArgs e)
        {
            if (PlayManager == null)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            int newProgressValue = (int)this.pBarPro.Value;
            if (newProgressValue == PlayManager.CurrentFrameNo)
            {
                moveParam = 0;
                return;
            }

            //方向
            moveParam = newProgressValue > PlayManager.CurrentFrameNo ? 1 : -1;
            PlayManager.Seek(newProgressValue, MovieCommand.pause);
        }


        /// <summary>
        /// 创建3D照片墙
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreatePhotoTpl_Click(object sender, RoutedEventArgs e)
        {
            //2018-10-10:增加实现生成工程：3D照片墙
            PhotoalbumVideoTplService service = new PhotoalbumVideoTplService();
            ProjectManagementModel project = new ProjectManagementModel()
            {
                TplType = "photoalbum"
            };
            project._OperationLogs.Add(m_log);
            string TplName = "tpl_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
            ProjectManagerImpl pm = new ProjectManagerImpl();
            pm.CurrentProject = project;
            if (service.GenerateTemplate(TplName, pm, MovieMakerClient.TemplateContext))
            {
                //打开模板导出目录
                service.OpenTplPath();
            }
        }
        /// <summary>
        /// 初始化3D照片墙模板
        /// </summary>
        public void InitTplCreateInfo()
        {
            if (MovieMakerClient.TemplateContext.OpenNew("127.0.0.1", 9102))
            {
                string webvfx_resource_path = @"webvfx\photoalbum\3dphotoalbum\photoalbum.html";
                m_vm = new TemplateEditViewModel();
                // In is inclusive and Out = Length - 1. With the 25-frames-per-second divisor used
                // for the labels below, 525 frames last 21 seconds.
                m_vm.AddMultContent = new AddMultClipContent()
                {
                    In = "0", //模板工程开始帧为0
                    Out = "524", //模板工程的Out帧为模板长度帧-1
                    Length = "525",//Length 模板长度帧
                    Title = "bigshow",
                    Type = "composite",
                    MltService = "webvfx",
                    Resource = webvfx_resource_path,
                    BlankLen = "0",
                    Repeat = "0",
                    RepeatHead = "0",
                    RepeatTail = "0",
                    TrackID = "Track0",
                    Index = 0
                };
                m_playHandle = (int)playPanel.Handle;
                PlayManager = new PlayManager(MovieMakerClient.TemplateContext, m_playHandle, playPanel.Width, playPanel.Height, "atsc_450p_25");
                // InitTrack replays through PlayManager, so it must run after the player is
                // created.
                InitTrack();
                m_vm.AddMultContent.SubClips = new List<AddMultClipContent.SubClip>();
                ThumbManager thumb = new ThumbManager();
                #region  实例3D照片墙分镜媒体素材
                // The seven sub-clips tile track frames 0 to 524 without gaps. For example, Clip1
                // covers track frames 75 to 124, which is 50 frames, with source In 0 and Out 49.
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip0",
                    Type = "image",
                    TrackIn = "0",
                    TrackOut = "74",
                    In = "0",
                    Out = "74",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip1",
                    Type = "image",
                    TrackIn = "75",
                    TrackOut = "124",
                    In = "0",
                    Out = "49",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip2",
                    Type = "image",
                    TrackIn = "125",
                    TrackOut = "199",
                    In = "0",
                    Out = "74",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip3",
                    Type = "image",
                    TrackIn = "200",
                    TrackOut = "274",
                    In = "0",
                    Out = "74",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip4",
                    Type = "image",
                    TrackIn = "275",
                    TrackOut = "374",
                    In = "0",
                    Out = "99",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip5",
                    Type = "image",
                    TrackIn = "375",
                    TrackOut = "449",
                    In = "0",
                    Out = "74",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip6",
                    Type = "image",
                    TrackIn = "450",
                    TrackOut = "524",
                    In = "0",
                    Out = "74",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                #endregion
                try
                {
                    // The container takes the first sub-clip's raw model, the same rule
                    // Save3DPhotoProject applies.
                    m_vm.AddMultContent.RawModel = m_vm.AddMultContent.SubClips.FirstOrDefault().RawModel;
                    string command = null;
                    //主工程的导入
                    command = CommandBuilder.BuildCommand(MovieCommand.add_multi_clip, m_vm.AddMultContent);
                    bool isAdded = MovieMakerClient.TemplateContext.SendCommand(command);
                    Console.WriteLine(">> {0}", command);
                    // A failed add is only written to the console, and the audio import still
                    // runs.
                    if (!isAdded)
                    {
                        Console.WriteLine(">>失败");
                    }
                    //执行音频导入
                    MaterialModel model = FileOpration.GetModelByFileImport(defalutBgmPath, thumb, 0);
                    AudioClipContent audioContent = new AudioClipContent();
                    var actions = new List<IAction>();
                    var clip = new AddClipContent()
                    {
                        In = "0",
                        Out = model.FpsLength.ToString(),
                        Title = model.EffectName,
                        Type = ClipType.audio.ToString(),
                        MltService = "avformat",
                        Resource = model.PreviewPath,
                        TrackID = "AudioTrack0",
                        BlankLength = "0", //question
                        Index = 0,
                        RawModel = model,
                        Start = 0,
                        End = model.FpsLength
                    };
                    var action = new JsonActionBase(MovieCommand.add_clip, clip);
                    actions.Add(action);
                    var property = new Dictionary<object, object>();
                    property.Add("start", "0.5");
                    property.Add("end", "0.5");
                    // The transition spans the audio length between Track0 and AudioTrack0.
                    var trans = new AddTransitionContent()
                    {
                        ID = Guid.NewGuid().ToString("n"),
                        In = "0",
                        Out = model.FpsLength.ToString(),
                        Index_A = 0,
                        Index_B = 0,
                        TrackID_A = "Track0",
                        TrackID_B = "AudioTrack0",
                        TrackType = TransitionCategory.Video,
                        Property = property,
                        Title = "mix"

                    };
                    var transAction = new JsonActionBase(MovieCommand.add_transition, trans);
                    actions.Add(transAction);
                    string multActionOne = CommandBuilder.BuildMultActionCommand(actions);
                    MovieMakerClient.TemplateContext.SendCommand(multActionOne);

                    // The audio clip and transition are recorded in m_log, so
                    // btnCreatePhotoTpl_Click and later saves include them.
                    audioContent.ClipData = clip;
                    audioContent.TranContent = trans;
                    m_log._Audios.Add(audioContent);
                    //播放线程所创建的分镜内容
                    StageViewModel stageVm1 = new StageViewModel();
                    stageVm1.Name = " Scenario 1";
                    m_log._videos.Add(m_vm.AddMultContent);
                    foreach (var item in m_vm.AddMultContent.SubClips)
                    {
                        m_vm.ImportVideos.Add(item);
                        // Labels use (Out - In) / 25 with integer division. For example, Clip0
                        // with Out 74 gives 74 / 25 = 2 seconds, shown as "00:02".
                        int totalSecond = (int.Parse(item.Out) - int.Parse(item.In)) / 25;
                        TimeSpan time = new TimeSpan(0, 0, totalSecond);
                        int minutes = time.Minutes;
                        int seconds = time.Seconds;
                        string sTime = string.Format("{0:00}:{1:00}", minutes, seconds);
                        ClipNode cNode = new ClipNode() { CanReplace = true, ID = item.ID, Index = 0, NullFile = item.RawModel?.ThumImagePath, Time = sTime };
                        ClipViewModel clip_Vm = new ClipViewModel(cNode);
                        clip_Vm.TpContentInfo = item;
                        clip_Vm.ContentInfo = item;
                        // A fresh ProjectModel is created on every pass. All clips share m_vm, and
                        // m_vm ends with the last model, whose TplType is "photoalbum".
                        m_vm.ProjectModel = new ProjectManagementModel();
                        m_vm.ProjectModel.TplType = "photoalbum";
                        clip_Vm.SetTpEditVm(m_vm);
                        stageVm1.Clips.Add(clip_Vm);
                    }
                    m_vm.Stages.Add(stageVm1);
                    m_vm.PlayInfoVM = new PlayInfoViewModel(PlayManager);
                    DataContext = m_vm;
                    //播放器初始化          
                    PlayManager.RePlay(playPanel.Width, playPanel.Height, 0, false);
                    isupdate = 1;
                }
                catch (Exception ex)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
                    SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                    {
                        Buttons = ButtonType.OK,
                        DialogMessage = "Failed to load template."
                    });
                }

            }
        }
        /// <summary>
        /// Variant of InitTplCreateInfo with a different webvfx resource and a 590-frame container
        /// holding eight sub-clips. It also sends a missing_clips command after adding the
        /// container. The audio clip and the transition go out as two separate commands instead of
        /// one batch.
        /// </summary>
        public void InitTplCreateInfo2()
        {
            if (MovieMakerClient.TemplateContext.OpenNew("127.0.0.1", 9102))
            {
                string webvfx_resource_path = @"webvfx\photoalbum1\3dphotoalbum\photoalbum1.html";
                m_vm = new TemplateEditViewModel();
                m_vm.AddMultContent = new AddMultClipContent()
                {
                    In = "0", //模板工程开始帧为0
                    Out = "589", //模板工程的Out帧为模板长度帧-1
                    Length = "590",//Length 模板长度帧
                    Title = "bigshow",
                    Type = "composite",
                    MltService = "webvfx",
                    Resource = webvfx_resource_path,
                    BlankLen = "0",
                    Repeat = "0",
                    RepeatHead = "0",
                    RepeatTail = "0",
                    TrackID = "Track0",
                    Index = 0
                };
                m_playHandle = (int)playPanel.Handle;
                PlayManager = new PlayManager(MovieMakerClient.TemplateContext, m_playHandle, playPanel.Width, playPanel.Height, "atsc_450p_25");
                InitTrack();
                ThumbManager thumb = new ThumbManager();
                m_vm.AddMultContent.SubClips = new List<AddMultClipContent.SubClip>();
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip0",
                    Type = "image",
                    TrackIn = "0",
                    TrackOut = "59",
                    In = "0",
                    Out = "59",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                // Unlike the other sub-clips, Clip1's source range equals its track range, 60 to
                // 124, which is 65 frames.
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip1",
                    Type = "image",
                    TrackIn = "60",
                    TrackOut = "124",
                    In = "60",
                    Out = "124",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip2",
                    Type = "image",
                    TrackIn = "125",
                    TrackOut = "174",
                    In = "0",
                    Out = "49",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip3",
                    Type = "image",
                    TrackIn = "175",
                    TrackOut = "249",
                    In = "0",
                    Out = "74",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip4",
                    Type = "image",
                    TrackIn = "250",
                    TrackOut = "304",
                    In = "0",
                    Out = "54",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip5",
                    Type = "image",
                    TrackIn = "305",
                    TrackOut = "364",
                    In = "0",
                    Out = "59",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip6",
                    Type = "image",
                    TrackIn = "365",
                    TrackOut = "414",
                    In = "0",
                    Out = "49",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                m_vm.AddMultContent.SubClips.Add(new AddMultClipContent.SubClip()
                {
                    ID = "Clip7",
                    Type = "image",
                    TrackIn = "415",
                    TrackOut = "589",
                    In = "0",
                    Out = "174",
                    TrackID = "Track0",
                    Resource = defaultPicPath,
                    MltService = "image",
                    RawModel = FileOpration.GetModelByFileImport(defaultPicPath, thumb, 0)
                });
                try
                {
                    m_vm.AddMultContent.RawModel = m_vm.AddMultContent.SubClips.FirstOrDefault().RawModel;
                    string command = null;
                    //主工程的导入
                    command = CommandBuilder.BuildCommand(MovieCommand.add_multi_clip, m_vm.AddMultContent);
                    bool isAdded = MovieMakerClient.TemplateContext.SendCommand(command);
                    Console.WriteLine(">> {0}", command);
                    if (!isAdded)
                    {
                        Console.WriteLine(">>失败");
                    }
                    //执行音频导入
                    command = CommandBuilder.BuildCommand(MovieCommand.missing_clips, null);
                    MovieMakerClient.TemplateContext.SendCommand(command);
                    MaterialModel model = FileOpration.GetModelByFileImport(defalutBgmPath, thumb, 0);
                    AudioClipContent audioContent = new AudioClipContent();
                    var actions = new List<IAction>();
                    var clip = new AddClipContent()
                    {
                        In = "0",
                        Out = model.FpsLength.ToString(),
                        Title = model.EffectName,
                        Type = ClipType.audio.ToString(),
                        MltService = "avformat",
                        Resource = model.PreviewPath,
                        TrackID = "AudioTrack0",
                        BlankLength = "0", //question
                        Index = 0,
                        RawModel = model,
                        Start = 0,
                        End = model.FpsLength
                    };
                    var action = new JsonActionBase(MovieCommand.add_clip, clip);
                    actions.Add(action);
                    command = CommandBuilder.BuildMultActionCommand(actions);
                    MovieMakerClient.TemplateContext.SendCommand(command);
                    actions.Clear();
                    var property = new Dictionary<object, object>();
                    property.Add("start", "0.5");
                    property.Add("end", "0.5");
                    var trans = new AddTransitionContent()
                    {
                        ID = Guid.NewGuid().ToString("n"),
                        In = "0",
                        Out = model.FpsLength.ToString(),
                        Index_A = 0,
                        Index_B = 0,
                        TrackID_A = "Track0",
                        TrackID_B = "AudioTrack0",
                        TrackType = TransitionCategory.Video,
                        Property = property,
                        Title = "mix"

                    };
                    var transAction = new JsonActionBase(MovieCommand.add_transition, trans);
                    actions.Add(transAction);
                    command = CommandBuilder.BuildMultActionCommand(actions);
                    MovieMakerClient.TemplateContext.SendCommand(command);
                    audioContent.ClipData = clip;
                    audioContent.TranContent = trans;
                    m_log._Audios.Add(audioContent);
                    //播放线程所创建的分镜内容
                    StageViewModel stageVm1 = new StageViewModel();
                    stageVm1.Name = " Scenario 1";
                    m_log._videos.Add(m_vm.AddMultContent);
                    foreach (var item in m_vm.AddMultContent.SubClips)
                    {
                        m_vm.ImportVideos.Add(item);
                        // For example, Clip7 with In 0 and Out 174 gives 174 / 25 = 6 seconds,
                        // shown as "00:06".
                        int totalSecond = (int.Parse(item.Out) - int.Parse(item.In)) / 25;
                        TimeSpan time = new TimeSpan(0, 0, totalSecond);
                        int minutes = time.Minutes;
                        int seconds = time.Seconds;
                        string sTime = string.Format("{0:00}:{1:00}", minutes, seconds);
                        ClipNode cNode = new ClipNode() { CanReplace = true, ID = item.ID, Index = 0, NullFile = item.RawModel.ThumImagePath, Time = sTime };
                        ClipViewModel clip_Vm = new ClipViewModel(cNode);
                        clip_Vm.TpContentInfo = item;
                        clip_Vm.ContentInfo = item;
                        m_vm.ProjectModel = new ProjectManagementModel();
                        m_vm.ProjectModel.TplType = "photoalbum";
                        clip_Vm.SetTpEditVm(m_vm);
                        stageVm1.Clips.Add(clip_Vm);
                    }
                    m_vm.Stages.Add(stageVm1);
                    m_vm.PlayInfoVM = new PlayInfoViewModel(PlayManager);
                    DataContext = m_vm;
                    //播放器初始化          
                    PlayManager.RePlay(playPanel.Width, playPanel.Height, 0, false);
                    isupdate = 1;
                }
                catch (Exception ex)
                {
                    SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
                    SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                    {
                        Buttons = ButtonType.OK,
                        DialogMessage = "Failed to load template."
                    });
                }

            }
        }
        /// <summary>
        /// 初始化轨道信息
        /// </summary>
        private void InitTrack()
        {
            var command = CommandBuilder.BuildCommand(MovieCommand.enquery_scenes_info, null);
            MovieMakerClient.TemplateContext.SendCommand(command);
            TrackType trackType = TrackType.VOA;
            string isVideoMode = SingletonBase<AppContextManager>.Instance.AppConfig["IsVideOnly"];
            if (!string.IsNullOrEmpty(isVideoMode) && isVideoMode == "1")
            {
                trackType = TrackType.V;
            }

            AddTrackContent videoTrack = new AddTrackContent(trackType, "Track0", true);
            command = CommandBuilder.BuildCommand(MovieCommand.add_track, videoTrack);
            MovieMakerClient.TemplateContext.SendCommand(command);

            AddTrackContent audioTrack = new AddTrackContent(TrackType.A, "AudioTrack0", false);
            command = CommandBuilder.BuildCommand(MovieCommand.add_track, audioTrack);
            MovieMakerClient.TemplateContext.SendCommand(command);

            videoTrack = new AddTrackContent(TrackType.VOA, "Track1", false);
            command = CommandBuilder.BuildCommand(MovieCommand.add_track, videoTrack);
            MovieMakerClient.TemplateContext.SendCommand(command);
            PlayManager.RePlay(playPanel.Width, playPanel.Height, 0, false);
        }

        /// <summary>
        /// 批量修改图片资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            List<AddMultClipContent.SubClip> slist = new List<AddMultClipContent.SubClip>();
            foreach (var item in m_vm.AddMultContent.SubClips)
            {
                item.Resource = defaultPicPath;
                item.MltService = "freeimage";
                slist.Add(item);
            }
            AlterMultiClipContent content = new AlterMultiClipContent(m_vm.AddMultContent, 0, slist);
            string multActionOne = CommandBuilder.BuildCommand(MovieCommand.alter_multi_clip, content);
            MovieMakerClient.TemplateContext.SendCommand(multActionOne);
        }

        /// <summary>
        /// Escape closes directly, without the unsaved-changes prompt. Space toggles play/pause,
        /// Left and Right step through frames, and Enter stops.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    this.Close();
                    break;
                case Key.Space:
                    CmdPlay(null);
                    break;
                case Key.Left:
                    PlayManager.Back();
                    break;
                case Key.Right:
                    PlayManager.Next();
                    break;
                case Key.Enter:
                    PlayManager.Stop();
                    break;
            }
        }

        /// <summary>
        /// Playing pauses, and paused or closed resumes from the current frame. Any other status is
        /// only logged.
        /// </summary>
        private void CmdPlay(object obj)
        {
            switch (PlayManager.Status)
            {
                case PlayStatus.playing:
                    PlayManager.Pause();
                    break;
                case PlayStatus.paused:
                case PlayStatus.close:
                    PlayManager.Play(PlayManager.CurrentFrameNo);
                    break;
                default:
                    Console.WriteLine("Play command error");
                    break;
            }
        }

        /// <summary>
        /// 替换背景音乐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRepMusic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PlayManager.Pause();
                ReplaceMusicVM musicVm = new ReplaceMusicVM(m_vm.ProjectModel._OperationLogs, m_vm.PlayInfoVM.TotalProgress);
                ReplaceMusicView musicView = new ReplaceMusicView(musicVm) { Owner = this };
                bool? result = musicView.ShowDialog();
                if (result == true)
                {
                    PlayManager.Seek(0, MovieCommand.pause);
                    isupdate = 1;
                }
                musicVm.Dispose();
            }
            catch (Exception ex)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 将滚轮事件转交给外层滚动容器
        /// </summary>
        /// <param name="fElement"></param>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += (sender, e) =>
            {
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                fElement.RaiseEvent(eventArg);
            };
        }

        /// <summary>
        ///  testing add filter
        /// </summary>
        private void AddTextOurLove()
        {
            #region 工程文件有点大
            Dictionary<object, object> generalAttributes = new Dictionary<object, object>();
            generalAttributes.Add("mlt_service", "webvfx");
            generalAttributes.Add("resource", "TempFiles\\7323ec81cfba45d399eb3c6b246f9714_0.HTML");
            var filter1 = new AddFilterContent();
            filter1.ID = "7323ec81cfba45d399eb3c6b246f9714_0";
            filter1.In = "0";
            filter1.Out = "160";
            filter1.Title = "webvfxfilter";
            filter1.TrackID = "Track0";
            filter1.Property = generalAttributes;
            filter1.Index = -1;
            filter1.BeginTime = 0;
            filter1.EndTime = 160;
            filter1.RawModel = new TextLoader().LoadSingleMaterial("F:\\Dev\\Myproject\\MovieMaker_main\\SolreVio Movie Maker\\bin\\Release\\Configs\\Templates\\Text\\Title\\Title16", null);
            m_vm.ImportVideos[0].EffectIds = new List<AddFilterContent>();
            m_vm.ImportVideos[0].EffectIds.Add(filter1);
            m_vm.ProjectModel._OperationLogs.FirstOrDefault()?._filters.Add(filter1);

            Dictionary<object, object> generalAttributes2 = new Dictionary<object, object>();
            generalAttributes2.Add("mlt_service", "webvfx");
            generalAttributes2.Add("resource", "TempFiles\\3179ffbcfe1c4f80b25ca1e24e11c9c5_0.HTML");
            var filter2 = new AddFilterContent();
            filter2 = new AddFilterContent();
            filter2.ID = "3179ffbcfe1c4f80b25ca1e24e11c9c5_0";
            filter2.In = "425";
            filter2.Out = "540";
            filter2.Title = "webvfxfilter";
            filter2.TrackID = "Track0";
            filter2.Property = generalAttributes2;
            filter2.Index = -1;
            filter2.BeginTime = 425;
            filter2.EndTime = 540;
            filter2.RawModel = new TextLoader().LoadSingleMaterial("F:\\Dev\\Myproject\\MovieMaker_main\\SolreVio Movie Maker\\bin\\Release\\Configs\\Templates\\Text\\Caption\\Caption18", null);
            m_vm.ImportVideos[3].EffectIds = new List<AddFilterContent>();
            m_vm.ImportVideos[3].EffectIds.Add(filter2);
            m_vm.ProjectModel._OperationLogs.FirstOrDefault()?._filters.Add(filter2);


            Dictionary<object, object> generalAttributes3 = new Dictionary<object, object>();
            generalAttributes3.Add("mlt_service", "webvfx");
            generalAttributes3.Add("resource", "TempFiles\\eebac94729d0417bbf1490f433492c42_0.HTML");
            var filter3 = new AddFilterContent();
            filter3.ID = "eebac94729d0417bbf1490f433492c42_0";
            filter3.In = "1032";
            filter3.Out = "1148";
            filter3.Title = "webvfxfilter";
            filter3.TrackID = "Track0";
            filter3.Property = generalAttributes3;
            filter3.Index = -1;
            filter3.BeginTime = 1032;
            filter3.EndTime = 1148;
            filter3.RawModel = new TextLoader().LoadSingleMaterial("F:\\Dev\\Myproject\\MovieMaker_main\\SolreVio Movie Maker\\bin\\Release\\Configs\\Templates\\Text\\Caption\\Caption19", null);
            m_vm.ImportVideos[8].EffectIds = new List<AddFilterContent>();
            m_vm.ImportVideos[8].EffectIds.Add(filter3);
            m_vm.ProjectModel._OperationLogs.FirstOrDefault()?._filters.Add(filter3);


            Dictionary<object, object> generalAttributes4 = new Dictionary<object, object>();
            generalAttributes4.Add("mlt_service", "webvfx");
            generalAttributes4.Add("resource", "TempFiles\\3d6ba4b2c58d49b9901a1463c11759be_0.HTML");
            var filter4 = new AddFilterContent();
            filter4.ID = "3d6ba4b2c58d49b9901a1463c11759be_0";
            filter4.In = "1523";
            filter4.Out = "1599";
            filter4.Title = "webvfxfilter";
            filter4.TrackID = "Track0";
            filter4.Property = generalAttributes4;
            filter4.Index = -1;
            filter4.BeginTime = 1523;
            filter4.EndTime = 1599;
            filter4.RawModel = new TextLoader().LoadSingleMaterial("F:\\Dev\\Myproject\\MovieMaker_main\\SolreVio Movie Maker\\bin\\Release\\Configs\\Templates\\Text\\Caption\\Caption20", null);
            m_vm.ImportVideos[12].EffectIds = new List<AddFilterContent>();
            m_vm.ImportVideos[12].EffectIds.Add(filter4);
            m_vm.ProjectModel._OperationLogs.FirstOrDefault()?._filters.Add(filter4);

            Dictionary<object, object> generalAttributes5 = new Dictionary<object, object>();
            generalAttributes5.Add("mlt_service", "webvfx");
            generalAttributes5.Add("resource", "TempFiles\\f29779c3b4ee4fd1a8937d89337beaf8_0.HTML");
            var filter5 = new AddFilterContent();
            filter5.ID = "f29779c3b4ee4fd1a8937d89337beaf8_0";
            filter5.In = "1979";
            filter5.Out = "2145";
            filter5.Title = "webvfxfilter";
            filter5.TrackID = "Track0";
            filter5.Property = generalAttributes5;
            filter5.Index = -1;
            filter5.BeginTime = 1979;
            filter5.EndTime = 2145;
            filter5.RawModel = new TextLoader().LoadSingleMaterial("F:\\Dev\\Myproject\\MovieMaker_main\\SolreVio Movie Maker\\bin\\Release\\Configs\\Templates\\Text\\Credits\\Credits6", null);
            m_vm.ImportVideos[16].EffectIds = new List<AddFilterContent>();
            m_vm.ImportVideos[16].EffectIds.Add(filter5);
            m_vm.ProjectModel._OperationLogs.FirstOrDefault()?._filters.Add(filter5);
            #endregion
        }
    }
}
