using System.Diagnostics;
using System.IO;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using Newtonsoft.Json;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// Turns the photo-album project being edited into a template of the layout
    /// TemplateRepository reads (Configs\TP\Photo Album\&lt;name&gt;\).
    /// </summary>
    public class PhotoalbumVideoTplService
    {
        public const string Catalog = "Photo Album";

        private static string TplRoot
        {
            get { return Path.Combine(PathUtils.ConfigAppPath, "TP", Catalog); }
        }

        /// <summary>
        /// Writes the project model and asks the engine for its project; true when the engine
        /// wrote it.
        /// </summary>
        public bool GenerateTemplate(string tplName, ProjectManagerImpl projectManager, IMovieMakerClient client)
        {
            string folder = Path.Combine(TplRoot, tplName);
            Directory.CreateDirectory(folder);
            var project = projectManager.CurrentProject;
            project.SavePath = Path.Combine(folder, "project.json");
            File.WriteAllText(project.SavePath, JsonConvert.SerializeObject(project, ProjectManagerImpl.JsonSettings));
            return client.SendCommand(CommandBuilder.BuildCommand(MovieCommand.saveProject, new { FileName = Path.Combine(folder, "project.mlt") }));
        }

        /// <summary>Opens the folder of the generated templates in Explorer.</summary>
        public void OpenTplPath()
        {
            Directory.CreateDirectory(TplRoot);
            Process.Start("explorer.exe", TplRoot);
        }
    }
}
