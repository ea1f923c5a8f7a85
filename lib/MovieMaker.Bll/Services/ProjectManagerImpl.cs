using System.IO;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Repostories;
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MovieMaker.Models.Model.ProjectManagementModel;
using Newtonsoft.Json;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// Keeps the current project and writes it: the project model as JSON at its SavePath, and the
    /// engine's own project file in the project's folder under the recent-projects cache.
    /// Saved: the project has been saved to a file by the user. Changed: edits since then.
    /// </summary>
    public class ProjectManagerImpl : SingletonBase<ProjectManagerImpl>, IProjectManager
    {
        public const string TemplateType = "Movie Template";
        public const string ProjectType = "Movie Project";

        private readonly object _Lock = new object();

        public ProjectManagementModel CurrentProject { get; set; }

        public bool Saved { get; set; }

        public bool Changed { get; set; }

        /// <summary>The draft file a new project starts in, before the user saves it.</summary>
        internal string DraftPath { get; set; }

        internal static JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented
        };

        internal static string GetProjectFolder(string projectId)
        {
            return Path.Combine(PathUtils.RecentProjectsCachePath, projectId);
        }

        public bool SaveProject(string savePath, IMovieMakerClient client)
        {
            CurrentProject.SavePath = savePath;
            return SaveProject(CurrentProject, client, false);
        }

        /// <summary>
        /// Writes the model and asks the engine to save its project. An autosave, or a save the
        /// engine refuses, writes the same files but leaves Saved, Changed and the recent list alone.
        /// Returns whether the engine saved its part.
        /// </summary>
        public bool SaveProject(ProjectManagementModel project, IMovieMakerClient client, bool isAuto)
        {
            lock (_Lock)
            {
                string projectFolder = GetProjectFolder(project.Id);
                Directory.CreateDirectory(projectFolder);
                Directory.CreateDirectory(Path.GetDirectoryName(project.SavePath));

                string cppPath = isAuto
                    ? Path.ChangeExtension(project.SavePath, ".mlt")
                    : project.CppProjectSavePath;
                bool engineSaved = client.SendCommand(CommandBuilder.BuildCommand(MovieCommand.saveProject, new { FileName = cppPath }));
                File.WriteAllText(project.SavePath, JsonConvert.SerializeObject(project, JsonSettings));

                if (!isAuto && engineSaved)
                {
                    Saved = true;
                    Changed = false;
                    RecentProjectRepository.AddOrUpdate(Path.GetFileNameWithoutExtension(project.SavePath), project.SavePath, cppPath, false, project.Type ?? ProjectType);
                }
                return engineSaved;
            }
        }

        /// <summary>
        /// Removes the autosave backup of the given kind ("Project" or "Template"), and its entry
        /// in the recent list.
        /// </summary>
        public void DeleteAutoSaveProject(string kind)
        {
            string folder = Path.Combine(PathUtils.CachePath, "Backup", kind);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            RecentProjectRepository.RemoveInFolder(folder);
        }
    }
}
