using System;
using System.IO;
using System.Windows;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Repostories;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Model;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;
using MVVMLight.Messaging;

namespace MovieMaker.TemplateModule.TemplateProject
{
    /// <summary>
    /// Opens a saved template project (.tpl) in the template editor.
    /// </summary>
    public class TemplateProjectManage
    {
        /// <summary>
        /// Messenger token on which the loaded project goes to the template editor, with the payload
        /// Tuple&lt;ProjectManagementModel, bool autoSave, Window owner&gt;. The editor lives in the
        /// program, which registers for it.
        /// </summary>
        public const string OpenTemplateProjectToken = "Tpl_Token_OpenTemplateProject";

        /// <summary>
        /// Reads the project, loads its engine project into the template engine (an autosave keeps
        /// it beside the file, as .mlt), records it as recent and hands it to the editor. Returns
        /// false when the file cannot be read or the engine refuses it.
        /// </summary>
        public bool OpenProject(string projectFile, bool autoSave, Window owner)
        {
            ISerializer serializer = SerializerFactory.GetSerilizer(SerializerProviderType.JSON);
            ProjectManagementModel model = serializer.DeSerialize<ProjectManagementModel>(projectFile);
            if (model == null)
            {
                return false;
            }
            model.SavePath = projectFile;
            string cppPath = autoSave ? Path.ChangeExtension(projectFile, ".mlt") : model.CppProjectSavePath;

            if (!MovieMakerClient.TemplateContext.OpenNew("127.0.0.1", 9102))
            {
                return false;
            }
            var load = new ProjectContent() { FileName = cppPath };
            if (!MovieMakerClient.TemplateContext.SendCommand(CommandBuilder.BuildCommand(MovieCommand.LOAD, load)))
            {
                MovieMakerClient.TemplateContext.Close();
                return false;
            }

            RecentProjectRepository.AddOrUpdate(Path.GetFileNameWithoutExtension(projectFile), projectFile, cppPath, autoSave, ProjectManagerImpl.TemplateType);
            Messenger.Default.Send(Tuple.Create(model, autoSave, owner), OpenTemplateProjectToken);
            return true;
        }
    }
}
