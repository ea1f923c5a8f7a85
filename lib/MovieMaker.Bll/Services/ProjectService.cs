using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Repostories;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Model;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.RatioModel;
using MVVMLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// The project files the program keeps: a new project's draft, opening and saving a project,
    /// its autosave backup, and the check that tells a template project from a plain one.
    /// </summary>
    internal static class ProjectService
    {
        private static readonly object _Lock = new object();

        /// <summary>
        /// Starts a new, empty project with the ratio's engine profile. Its draft file is written
        /// in its own folder under the recent-projects cache and listed among the recent projects.
        /// </summary>
        public static bool CreateProject(AspectRatioModel ratio)
        {
            lock (_Lock)
            {
                var manager = ProjectManagerImpl.Instance;
                var project = new ProjectManagementModel { Type = ProjectManagerImpl.ProjectType };

                string name = "Project " + DateTime.Now.ToString("yyyy-MM-dd HH mm ss");
                string folder = ProjectManagerImpl.GetProjectFolder(project.Id);
                Directory.CreateDirectory(folder);
                project.SavePath = Path.Combine(folder, name + ".mmm");
                string cppPath = project.CppProjectSavePath;

                var ratioEntry = AspectRatioService.Find(ratio.Name);
                bool created = MovieMakerClient.DefaultContext.SendCommand(CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_CREATE,
                    new { Profile = ratioEntry.Profile, Width = ratioEntry.Width, Height = ratioEntry.Height, FileName = cppPath }));

                File.WriteAllText(project.SavePath, JsonConvert.SerializeObject(project, ProjectManagerImpl.JsonSettings));
                RecentProjectRepository.AddOrUpdate(name, project.SavePath, cppPath, false, ProjectManagerImpl.ProjectType);

                manager.CurrentProject = project;
                manager.DraftPath = project.SavePath;
                manager.Saved = false;
                manager.Changed = false;
                if (created)
                {
                    // The new timeline has no tracks yet: the player lays its tracks out again, and the
                    // draft's engine file is written again with them, so the listed draft reopens with its tracks.
                    Messenger.Default.Send(string.Empty, MessageTokenType.CreateNewProject_Token);
                    MovieMakerClient.DefaultContext.SendCommand(CommandBuilder.BuildCommand(MovieCommand.saveProject, new { FileName = cppPath }));
                }
                return created;
            }
        }

        /// <summary>
        /// Reads the project, loads its engine project into the main engine (an autosave keeps it
        /// beside the file, as .mlt) and makes it the current, unchanged project; a recovered
        /// autosave counts as never saved and changed, so closing asks to save it. The player is told to play the loaded timeline.
        /// Returns the online materials the project uses that are not on this machine, or null
        /// when the file cannot be read or the engine refuses it.
        /// </summary>
        public static List<MaterialModel> OpenProject(string projectFile, bool autoSave)
        {
            lock (_Lock)
            {
                ISerializer serializer = SerializerFactory.GetSerilizer(SerializerProviderType.JSON);
                ProjectManagementModel project = serializer.DeSerialize<ProjectManagementModel>(projectFile);
                if (project == null)
                {
                    return null;
                }
                project.SavePath = projectFile;
                if (autoSave)
                {
                    // A recovered backup is a project of its own: saving it leaves the original's engine file alone.
                    project.Id = Guid.NewGuid().ToString("N");
                }
                string cppPath = autoSave ? Path.ChangeExtension(projectFile, ".mlt") : project.CppProjectSavePath;
                var load = new ProjectContent() { FileName = cppPath };
                if (!MovieMakerClient.DefaultContext.SendCommand(CommandBuilder.BuildCommand(MovieCommand.LOAD, load)))
                {
                    return null;
                }

                RecentProjectRepository.AddOrUpdate(Path.GetFileNameWithoutExtension(projectFile), projectFile, cppPath, autoSave, project.Type ?? ProjectManagerImpl.ProjectType);
                var manager = ProjectManagerImpl.Instance;
                manager.CurrentProject = project;
                manager.Saved = !autoSave;
                manager.Changed = autoSave;
                Messenger.Default.Send(string.Empty, MessageTokenType.RePlay_Token);
                return LostOnlineMaterials(project);
            }
        }

        /// <summary>
        /// Saves the current project at savePath; as a new project it first gets an id of its
        /// own, so its engine project no longer shares the old project's file.
        /// </summary>
        public static bool SaveProject(string savePath, bool asNew)
        {
            lock (_Lock)
            {
                var manager = ProjectManagerImpl.Instance;
                if (asNew)
                {
                    manager.CurrentProject.Id = Guid.NewGuid().ToString("N");
                }
                return manager.SaveProject(savePath, MovieMakerClient.DefaultContext);
            }
        }

        /// <summary>
        /// The downloadable materials of the project's clips, audio, filters and transitions
        /// whose element folder is not in the element cache, each once.
        /// </summary>
        private static List<MaterialModel> LostOnlineMaterials(ProjectManagementModel project)
        {
            var contents = new List<ContentBase>();
            foreach (var log in project._OperationLogs)
            {
                contents.AddRange(log._videos);
                contents.AddRange(log._videos.Where(v => v.EffectIds != null).SelectMany(v => v.EffectIds));
                contents.AddRange(log._Audios.Where(a => a.ClipData != null).Select(a => a.ClipData));
                contents.AddRange(log._Audios.SelectMany(a => a.Effects ?? new List<AddFilterContent>()));
                contents.AddRange(log._filters);
                contents.AddRange(log._transitions);
            }
            return contents
                .Select(c => c?.RawModel)
                .Where(m => m?.ElementModel != null && !string.IsNullOrEmpty(m.ElementModel.RelativePath)
                    && !Directory.Exists(Path.Combine(PathUtils.CachePath, "ElementsDirectory", m.ElementModel.RelativePath)))
                .GroupBy(m => m.ID)
                .Select(g => g.First())
                .ToList();
        }

        /// <summary>
        /// On a clean exit: the draft of a project that was since saved elsewhere is dropped, with
        /// its recent-list entry.
        /// </summary>
        public static void DeleteProjectFile()
        {
            lock (_Lock)
            {
                var manager = ProjectManagerImpl.Instance;
                string draft = manager.DraftPath;
                if (draft != null && !string.Equals(draft, manager.CurrentProject?.SavePath, StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(draft))
                    {
                        File.Delete(draft);
                    }
                    RecentProjectRepository.Remove(draft);
                }
                manager.DraftPath = null;
            }
        }

        /// <summary>
        /// Writes one backup of the current project under Backup\Project, replacing the last one,
        /// and lists it as an autosave.
        /// </summary>
        public static void AutoSaveProject()
        {
            lock (_Lock)
            {
                var manager = ProjectManagerImpl.Instance;
                if (manager.CurrentProject == null)
                {
                    return;
                }
                manager.DeleteAutoSaveProject("Project");
                var backup = (ProjectManagementModel)manager.CurrentProject.Clone();
                string folder = Path.Combine(PathUtils.CachePath, "Backup", "Project");
                Directory.CreateDirectory(folder);
                backup.SavePath = Path.Combine(folder, "autosave-" + DateTime.Now.ToString("yyyy-MM-dd HH mm ss") + ".mmm");
                manager.SaveProject(backup, MovieMakerClient.DefaultContext, true);
                // Listed so the project window offers the backup back after a crash.
                RecentProjectRepository.AddOrUpdate(Path.GetFileNameWithoutExtension(backup.SavePath), backup.SavePath,
                    Path.ChangeExtension(backup.SavePath, ".mlt"), true, backup.Type ?? ProjectManagerImpl.ProjectType);
            }
        }

        /// <summary>
        /// A template project is a .tpl file, or a project file whose model says it is a template.
        /// </summary>
        public static bool CheckTemplateProject(string projectFile)
        {
            if (string.Equals(Path.GetExtension(projectFile), ".tpl", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            JObject model;
            try
            {
                model = JObject.Parse(File.ReadAllText(projectFile));
            }
            catch (JsonReaderException)
            {
                return false;
            }
            return (string)model["Type"] == ProjectManagerImpl.TemplateType;
        }
    }
}
