using System;
using System.IO;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Repostories;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.RatioModel;
using MVVMLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// The project files the program keeps: a new project's draft, its autosave backup, and the
    /// check that tells a template project from a plain one.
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
                RecentProjectRepository.AddOrUpdate(name, project.SavePath, cppPath, true, ProjectManagerImpl.ProjectType);

                manager.CurrentProject = project;
                manager.DraftPath = project.SavePath;
                manager.Saved = false;
                manager.Changed = false;
                if (created)
                {
                    // The new timeline has no tracks yet: the player lays its tracks out again.
                    Messenger.Default.Send(string.Empty, MessageTokenType.CreateNewProject_Token);
                }
                return created;
            }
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
        /// Writes one backup of the current project under Backup\Project, replacing the last one.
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
