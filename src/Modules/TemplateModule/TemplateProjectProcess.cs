/*
 * Runs a background autosave loop for the template editor. Start launches a task that, every 20
 * seconds until cancelled, snapshots the editor's project and writes it as a .tpl file under the
 * cache's Backup/Template folder. Each round builds a fresh ProjectManagerImpl, either a normal
 * one from the imported videos or a photo-album one from the multi-clip content and stages, then
 * calls DeleteAutoSaveProject, saves and logs the operation. Photo albums also get their images
 * and a texts XML copied into the recent-project folder. Start, Stop and the loop share the token
 * source, the task and saveLock; Stop ends the loop and then deletes the backup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelteTra.Modules.TemplateModule.ViewModels;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Base;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Model;
using MovieMaker.Common.Utls;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.Templates;
using System.IO;

namespace WelteTra.Modules.TemplateModule
{
    /// <summary>
    /// TemplateProjectProcess  类
    /// </summary>
    public class TemplateProjectProcess
    {
        /// <summary>
        /// Guards creation of the single instance.
        /// </summary>
        private static object lockObj = new object();
        private static TemplateProjectProcess instance = null;
        /// <summary>
        /// Task started by Start; StopThread resets it to null.
        /// </summary>
        private Task task;
        /// <summary>
        /// Source of the token the current loop watches; StopThread cancels it and sets it to null.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Held by each autosave round and by Stop, so deleting the backup never overlaps a save.
        /// </summary>
        private object saveLock = new object();

        /// <summary>
        /// The instance is created on first access; the second null check inside the lock keeps two
        /// threads that both saw null from creating two instances.
        /// </summary>
        public static TemplateProjectProcess Instance
        {
            get
            {
                if(instance== null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new TemplateProjectProcess();
                        }
                    }
                }
                return instance;
            }
        }

        private TemplateProjectProcess()
        {
        }

        public void Start(TemplateEditViewModel templateEditVM)
        {
            // StopThread leaves both fields null, so the checks below always pass: each Start
            // cancels the previous loop and creates a new source and task.
            StopThread();

            if (tokenSource == null)
            {
                tokenSource = new CancellationTokenSource();
            }
            if (task == null)
            {
                // The token is taken before the delegate, so this loop keeps its own token even
                // after tokenSource is replaced or set to null.
                CancellationToken token = tokenSource.Token;
                // RunThread is async void, so this task finishes once RunThread reaches its first
                // await; from then on the loop runs by itself and only the token ends it.
                task = Task.Factory.StartNew(param =>
                {
                    TemplateEditViewModel vm = param as TemplateEditViewModel;
                    if (vm != null)
                        RunThread(vm, token);
                }, templateEditVM, token);
            }
        }
        private async void RunThread(Object templateData, CancellationToken cancellationToken)
        {
            TemplateEditViewModel templateEditVM = templateData as TemplateEditViewModel;
            if (templateEditVM == null) return;
            // The loop ends once StopThread cancels the source it was started with; a later Start
            // gives its own loop a new source.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Cancelling during the delay is swallowed here; the check inside the lock
                    // then skips the save and the loop ends.
                    await Task.Delay(20 * 1000, cancellationToken); //20秒执行一次
                }
                catch (TaskCanceledException)
                {

                }
                // Stop deletes the backup under the same lock, so a save in progress ends first.
                lock (saveLock)
                {
                    // Checked again under the lock because Stop cancels before it takes the lock,
                    // so a round that wakes after Stop cannot write a backup after the deletion.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            AutoSaveTemplateProject(templateEditVM);
                        }
                        catch (Exception ex)
                        {
                            // A failed autosave is logged; the next round tries again.
                            SolreVioLoger.Instance.Log(LogType.Error, ex.StackTrace, ex);
                        }
                    }
                }
            }
        }

        private void StopThread()
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
                tokenSource = null;
            }
            if (task != null)
            {
                try
                {
                    // Waits at most 100 ms. Wait throws if the task ended cancelled or faulted,
                    // and Dispose throws for a task that has not completed; both are logged, and
                    // the finally block still sets task to null.
                    task.Wait(100);
                    if (task.Status != TaskStatus.Running)
                    {
                        task.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    SolreVioLoger.Instance.Log(LogType.Error, ex.StackTrace, ex);
                }
                finally
                {
                    task = null;
                }
            }
        }

        public void Stop()
        {
            // The loop stops and a save in progress ends before the backup is deleted, so no new
            // backup is written afterwards.
            StopThread();
            lock (saveLock)
            {
                ProjectManagerImpl.Instance.DeleteAutoSaveProject("Template");
            }
        }
       
        private void AutoSaveTemplateProject(TemplateEditViewModel templateEditVM)
        {
            if (templateEditVM == null)
                return;
            // The clone is read only for TplType and Id; the project contents come straight from
            // the view model in the builders below.
            ProjectManagementModel model = templateEditVM.ProjectModel.Clone() as ProjectManagementModel;
            string folderPath = Path.Combine(PathUtils.CachePath, "Backup", "Template");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // Time parts are separated by spaces rather than colons, which Windows file names
            // cannot contain. The stamp has one-second resolution.
            string filename =  "unnamed" + "-" + DateTime.Now.ToString("yyyy-MM-dd HH mm ss") + ".tpl";
            string projectSavepath = Path.Combine(folderPath, filename);
            ProjectManagerImpl projectManager = null;
            ObservableCollection< StageViewModel> stags = null;
            //normal
            if (string.IsNullOrEmpty(model.TplType) || model.TplType == "normal")
            {
                try
                {
                    projectManager = GetNormalProject(templateEditVM, projectSavepath, model.Id);
                }
                catch (Exception e1)
                {
                    // A failed build is logged as a warning only; since DeleteAutoSaveProject runs
                    // only for a built project, the previous backup is left in place.
                    SolreVioLoger.Instance.Log(LogType.Warn, "create normal template project fail.", e1);
                }
            }
            //3d
            else if (model.TplType =="photoalbum")
            {
                try
                {
                    projectManager = Get3DProject(templateEditVM, projectSavepath, model.Id, out stags);
                }
                catch (Exception e1)
                {
                    SolreVioLoger.Instance.Log(LogType.Warn, "create 3d template project fail.", e1);
                }
            }
            if (projectManager != null)
            {
                // Only one backup is kept; the previous one is removed once the next is built,
                // just before it is written.
                ProjectManagerImpl.Instance.DeleteAutoSaveProject("Template");
                // The operation is logged whatever SaveProject returns.
                SaveProject(projectManager);
                //保存日志
                UserOperateDataService.Instance.GeneralOperate("SaveProject",
                "SaveProject:" + projectManager.CurrentProject.SavePath, false);

                // stags was filled by Get3DProject. Files are copied only when a recent-projects
                // folder named after the project id already exists.
                if (model.TplType =="photoalbum"&& Directory.Exists(Path.Combine(PathUtils.RecentProjectsCachePath, projectManager.CurrentProject.Id)))
                {
                    Copy3D(projectManager.CurrentProject.Id, stags);
                }
            }
        }

        /// <summary>
        /// Builds a new model with a single OperationLog that holds the imported videos together
        /// with the audios, filters and default audio of the editor's first operation log.
        /// </summary>
        private ProjectManagerImpl GetNormalProject(TemplateEditViewModel templateEditVM, string projectSavePath,string id)
        {
            ProjectManagementModel projectModel = new ProjectManagementModel();
            OperationLog operationModel = new OperationLog();

            // 把clips、trackitems都保存到一个OperationLog，因为三轨都会在一个文件夹里  
            operationModel._videos.AddRange(templateEditVM.ImportVideos);
            //把背景音乐和滤镜效果加到第一个operationlog里
            if (templateEditVM.ProjectModel != null)
            {
                // Only the first existing log is read; any further logs in the editor's project
                // are not carried over.
                OperationLog oldOpLog = templateEditVM.ProjectModel._OperationLogs.FirstOrDefault();
                if (oldOpLog._Audios != null)
                {
                    operationModel._Audios.AddRange(oldOpLog._Audios);
                }
                if (oldOpLog._filters!=null)
                {
                    operationModel._filters.AddRange(oldOpLog._filters);
                }   
                if(oldOpLog._DefaultAudio != null)
                {
                    operationModel._DefaultAudio = oldOpLog._DefaultAudio;
                }
            }

            projectModel._OperationLogs.Add(operationModel);
            projectModel.TplType = "normal";
            projectModel.Type = "Movie Template";
            projectModel.XmlFile = templateEditVM.ProjectModel.XmlFile;

            //保存项目文件
            var projectManager = new ProjectManagerImpl();
            projectManager.CurrentProject = projectModel;
            projectManager.CurrentProject.SavePath = projectSavePath;
            // The id is replaced only when it is non-empty; otherwise the model keeps the Id its
            // constructor gave it.
            if (!string.IsNullOrEmpty(id))
            {
                projectManager.CurrentProject.Id = id;
            }
            return projectManager;
        }

        private bool SaveProject(ProjectManagerImpl project)
        {
            // The save uses the manager's own CurrentProject, whose SavePath was set by the
            // builder.
            return project.SaveProject(project.CurrentProject, MovieMakerClient.TemplateContext, true);
        }

        /// <summary>
        /// Copies the editor's multi-clip content field by field into a new object, so setting
        /// RawModel below leaves the editor's own content object unchanged. stages returns the
        /// editor's live collection for Copy3D.
        /// </summary>
        private ProjectManagerImpl Get3DProject(TemplateEditViewModel templateEditVM, string projectSavePath, string projectId, out ObservableCollection<StageViewModel> stages)
        {
            #region 构造3dclip
            AddMultClipContent mecontent = new AddMultClipContent();
            //baseclip
            mecontent.Out = templateEditVM.AddMultContent.Out;
            mecontent.In = templateEditVM.AddMultContent.In;
            mecontent.MltService = templateEditVM.AddMultContent.MltService;
            mecontent.Property = templateEditVM.AddMultContent.Property;
            //addclip
            mecontent.Length = templateEditVM.AddMultContent.Length;
            mecontent.Title = templateEditVM.AddMultContent.Title;
            mecontent.Repeat = templateEditVM.AddMultContent.Repeat;
            mecontent.RepeatHead = templateEditVM.AddMultContent.RepeatHead;
            mecontent.RepeatTail = templateEditVM.AddMultContent.RepeatTail;
            mecontent.Resource = templateEditVM.AddMultContent.Resource;
            mecontent.TrackID = templateEditVM.AddMultContent.TrackID;
            mecontent.TransitionId = templateEditVM.AddMultContent.TransitionId;
            mecontent.Type = templateEditVM.AddMultContent.Type;
            mecontent.AttributeInfo = templateEditVM.AddMultContent.AttributeInfo;
            mecontent.BlankLen = templateEditVM.AddMultContent.BlankLen;
            mecontent.BlankLength = templateEditVM.AddMultContent.BlankLength;
            mecontent.FilterContent = templateEditVM.AddMultContent.FilterContent;
            mecontent.ID = templateEditVM.AddMultContent.ID;
            mecontent.BeginTime = templateEditVM.AddMultContent.BeginTime;
            mecontent.EndTime = templateEditVM.AddMultContent.EndTime;
            mecontent.Start = templateEditVM.AddMultContent.Start;
            mecontent.End = templateEditVM.AddMultContent.End;
            //subclip
            foreach (var item in templateEditVM.AddMultContent.SubClips)
            {
                mecontent.SubClips.Add(item);
            }
            stages = templateEditVM.Stages;
            // SubClips is indexed by the clip index j alone, not by stage. With two stages that
            // each have a clip 0 with a non-empty OldImgSource, SubClips[0] ends up with stage 1's
            // path.
            for (int i = 0; i < stages.Count; i++)
            {
                for (int j = 0; j < stages[i].Clips.Count; j++)
                {
                    if (stages[i].Clips[j].OldImgSource != "")
                    {
                        mecontent.SubClips[j].RawModel.ThumImagePath = stages[i].Clips[j].OldImgSource;
                    }
                }
            }
            #endregion

            #region 构造addclip
            ProjectManagementModel projectModel = new ProjectManagementModel();
            // Unlike the normal builder, the id is assigned even when it is null or empty.
            projectModel.Id = projectId;
            OperationLog operationModel = new OperationLog();
            // The clip's RawModel is taken from its first sub-clip.
            mecontent.RawModel = mecontent.SubClips.FirstOrDefault().RawModel;
            operationModel._videos.Add(mecontent);
            //把背景音乐和滤镜效果加到第一个operationlog里
            if (templateEditVM.ProjectModel != null)
            {
                OperationLog oldOpLog = templateEditVM.ProjectModel._OperationLogs.FirstOrDefault();
                if (oldOpLog._Audios != null)
                {
                    operationModel._Audios.AddRange(oldOpLog._Audios);
                }
                if (oldOpLog._filters != null)
                {
                    operationModel._filters.AddRange(oldOpLog._filters);
                }
                if (oldOpLog._DefaultAudio != null)
                {
                    operationModel._DefaultAudio = oldOpLog._DefaultAudio;
                }
            }
            projectModel._OperationLogs.Add(operationModel);
            projectModel.TplType = "photoalbum";
            projectModel.Type = "Movie Template";
            projectModel.XmlFile = templateEditVM.ProjectModel.XmlFile;
            #endregion

            //保存项目文件
            var projectManager = new ProjectManagerImpl();
            projectManager.CurrentProject = projectModel;
            projectManager.CurrentProject.SavePath = projectSavePath;
            return projectManager;
        }

        private void Copy3D(string projectId, ObservableCollection<StageViewModel> stages)
        {

            // CachePath and the first clip's BoxModel.Html are joined by plain concatenation, not
            // Path.Combine, so any separator between them must come from one of the two values.
            string soureBgPath = Path.Combine(PathUtils.CachePath + stages[0].Clips[0].BoxModel.Html, "3dphoto", "pic");
            string sourePlayPath = Path.Combine(PathUtils.CachePath + stages[0].Clips[0].BoxModel.Html, "3dphotoalbum", "pic");
            string projectPath = Path.Combine(PathUtils.RecentProjectsCachePath, projectId);
            // Copies images first, then writes the texts XML into the same project folder.
            CopyBackgroundImgToProject(soureBgPath, sourePlayPath, projectPath, stages);

            string targetPath = Path.Combine(PathUtils.RecentProjectsCachePath, projectId, "TextsXml");
            CreateTextXmlFile(targetPath, stages);
        }

        /// <summary>
        /// For each clip whose BoxModel.Html is non-empty, copies its font background image and its
        /// sequence image into the project folder.
        /// </summary>
        private void CopyBackgroundImgToProject(string soureBgPath, string sourePlayPath, string projectPath, ObservableCollection<StageViewModel> stages)
        {
            int index = 0;
            for (int i = 0; i < stages.Count; i++)
            {
                for (int j = 0; j < stages[i].Clips.Count; j++)
                {
                    if (stages[i].Clips[j].BoxModel.Html != "")
                    {
                        // Sequence images are numbered from 1: a BoxModel.Index of 0 selects
                        // bg_1.png.
                        index = stages[i].Clips[j].BoxModel.Index + 1;

                        //字体背景图
                        string playSoure = Path.Combine(sourePlayPath, stages[i].Clips[j].BoxModel.FontBgImg);
                        string playTarget = Path.Combine(projectPath, stages[i].Clips[j].BoxModel.FontBgImg);
                        // The target is deleted first because File.Copy without overwrite fails on
                        // an existing file; if the source is missing, the target is left deleted.
                        File.Delete(playTarget);
                        if (File.Exists(playSoure))
                        {
                            File.Copy(playSoure, playTarget);
                        }
                        //序列图
                        string bgSoure = Path.Combine(soureBgPath, string.Format("bg_{0}.png", index));
                        string bgTarget = Path.Combine(projectPath, string.Format("bg_{0}.png", index));
                        File.Delete(bgTarget);
                        if (File.Exists(bgSoure))
                        {
                            File.Copy(bgSoure, bgTarget);
                        }
                    }
                }
            }
        }

        private void CreateTextXmlFile(string path, ObservableCollection<StageViewModel> stages)
        {
            // Gathers the Texts of every clip whose BoxModel is not null, in stage order and then
            // clip order, into one list.
            List<Text> texts = new List<Text>();
            for (int i = 0; i < stages.Count; i++)
            {
                for (int j = 0; j < stages[i].Clips.Count; j++)
                {
                    if (stages[i].Clips[j].BoxModel != null)
                    {
                        texts.AddRange(stages[i].Clips[j].BoxModel.Texts);
                    }
                }
            }
            // The list is written as XML to the TextsXml path under the project folder; if no
            // serializer is returned, nothing is written.
            ISerializer serilizer = SerializerFactory.GetSerilizer(SerializerProviderType.Xml);
            if (serilizer != null)
            {
                serilizer.Serialize(texts, path);
            }
        }
    }
}
