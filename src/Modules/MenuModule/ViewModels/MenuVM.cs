/*
 * Turns the application's File and Help menu commands into messenger traffic and then handles
 * those messages for project create, open, save, save-as and exit. Menu commands mostly just send
 * a message. The handlers registered in the constructor do the work through ApiClient and the
 * engine's project manager. AskSaveChanges and SaveCurrentProject are the shared gate before
 * leaving a changed project. On exit, the save handler reports a refusal by setting Handled or
 * Cancel on the close event, and DoCmdExit reads that flag after its synchronous send.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MVVMLight.Messaging;
using WelteTra.AppStart;
using WelteTra.Modules.MenuModule.Views;
using WelteTra.Services;
using WelteTra.Utils;
using MovieMaker.Bll.Services;
using MovieMaker.Bridge;
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;
using MovieMaker.DependencyInjection;
using MovieMaker.Feedback;
using MovieMaker.GAService.ITF;
using MovieMaker.GAService.Models;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models.Base;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.RatioModel;
using MovieMaker.MVVM;
using MovieMaker.RegistModule.ITF;
using MovieMaker.TemplateModule.TemplateProject;
using MovieMaker.UICommon.Dialog;

namespace WelteTra.Modules.MenuModule.ViewModels
{
    /// <summary>
    /// Must be constructed once for the shell, because the constructor installs the command
    /// handlers into the static AppCommands and ProjectCommands slots and registers the messenger
    /// handlers.
    /// </summary>
    public class MenuVM : MovieMaker.MVVM.ViewModelBase
    {
        private readonly IDialogService m_dialogService;
        private IUserOperateData m_userOperateData;
        private ILimitRuleDialogService m_limitRuleDialogService;
        private ILog m_logger;
        private IProjectManager m_projectManager;
        private IFileOpration m_fileOpration;
        private MovieMaker.Communication.ITF.IPCContainer m_ipcContainer;
        /// <summary>
        /// Resolved from the application's service container rather than injected, and may be null,
        /// so every use goes through the null-conditional operator.
        /// </summary>
        private IGAService _gAService;
        private IList<AspectRatioModel> _AspectRatioList;

        /// <summary>
        /// Filled once in the constructor from ApiClient; there is no setter and no change
        /// notification, so later changes to the engine's list are not seen.
        /// </summary>
        public IList<AspectRatioModel> AspectRatioList
        {
            get { return this._AspectRatioList; }
        }

        public MenuVM(IDialogService dialogService, IUserOperateData in_userOperateData, ILimitRuleDialogService in_limitRuleDialogService, ILog in_logger, IProjectManager in_projectManager, IFileOpration in_fileOpration, MovieMaker.Communication.ITF.IPCContainer in_ipcContainer)
        {
            this.m_dialogService = dialogService;
            this.m_userOperateData = in_userOperateData;
            this.m_limitRuleDialogService = in_limitRuleDialogService;
            this.m_logger = in_logger;
            this.m_projectManager = in_projectManager;
            this.m_fileOpration = in_fileOpration;
            this.m_ipcContainer = in_ipcContainer;
            this._gAService = Application.Current.GetService<IGAService>();

            InitAspectRatio();
            // Assigning the static command properties replaces any handlers set earlier, so a
            // second MenuVM would take over every menu item.
            AppCommands.CheckForUpdateCommand = new CommandBase(DoCmdCheckForUpdate);
            AppCommands.AboutCommand = new CommandBase(DoCmdAbout);
            AppCommands.FeedbackCommand = new CommandBase(DoCmdFeedback);
            AppCommands.ExitCommand = new CommandBase(DoCmdExit);
            AppCommands.ManualCommand = new CommandBase(DoCmdManual);
            AppCommands.EnterLicenseKeyCommand = new CommandBase(DoLincenseCommand);
            AppCommands.ImportFromPCCommand = new CommandBase(ImportFromPCCommand);

            ProjectCommands.NewProjectCommand = new CommandBase(DoCmdNewProject);
            ProjectCommands.SaveProjectCommand = new CommandBase(DoCmdSaveProject);
            ProjectCommands.OpenProjectCommand = new CommandBase(DoCmdOpenProject);
            ProjectCommands.SaveProjectAsCommand = new CommandBase(DoCmdSaveProjectAs);
            // An application-closing message is handled exactly like File > Exit, with the close
            // event passed along as the argument.
            Messenger.Default.Register<object>(this, MessageTokenType.AppClosing, args =>
                {
                    this.DoCmdExit(args);
                }
            );
            // The shell's close with an unsaved or changed project asks here, as File > Exit does.
            Messenger.Default.Register<object>(this, MessageTokenType.HandelBeforeClosedTask, DoCmdExit);
            // These handlers run for these tokens whatever the sender is, not only for this
            // class's own commands.
            Messenger.Default.Register<Tuple<string, bool>>(this, MessageTokenType.OpenProject, OnOpenProject);
            Messenger.Default.Register<AspectRatioModel>(this, MessageTokenType.CreateProject, OnCreateProject);
            Messenger.Default.Register<object>(this, MessageTokenType.SaveProject, OnSaveProject);
            Messenger.Default.Register<string>(this, MessageTokenType.SaveProjToAnewMmm, OnSaveProjectAs);
        }

        private void InitAspectRatio()
        {
            _AspectRatioList = ApiClient.GetAspectRatioModelList();
        }

        private void DoCmdSaveProjectAs(object obj)
        {
            // The payload is not used; OnSaveProjectAs always asks for a path.
            Messenger.Default.Send(string.Empty, MessageTokenType.SaveProjToAnewMmm);
        }

        private void DoCmdSaveProject(object obj)
        {
            // The menu passes null here, which OnSaveProject treats as a plain save with no
            // question asked.
            Messenger.Default.Send(obj, MessageTokenType.SaveProject);
        }

        private void DoCmdOpenProject(object obj)
        {
            List<string> lstSelectedFiles = this.m_fileOpration.GetFilesByCommDialog(
                "(file)|*.mmm", false);
            // Only a single selected file is accepted; a cancelled dialog (null), no files or
            // several files all do nothing.
            if (lstSelectedFiles is null || lstSelectedFiles.Count != 1)
            {
                return;
            }

            // Item2 false marks the file as a normal project rather than an autosave.
            Messenger.Default.Send(Tuple.Create(lstSelectedFiles.First(), false), MessageTokenType.OpenProject);
        }

        private void DoCmdNewProject(object obj)
        {
            AspectRatioModel aspectRatioModel = obj as AspectRatioModel;

            // When command collection is on, earlier recorded operations are cleared before this
            // creation is recorded.
            if (PathUtils.IsCollectCmds)
            {
                this.m_userOperateData.ClearCommandList();
            }

            this.m_userOperateData.GeneralOperate(
                $"aspect ratio[{aspectRatioModel.Name}]", "create aspect ratio project by menu", false);
            Messenger.Default.Send(aspectRatioModel, MessageTokenType.CreateProject);
        }

        private void DoCmdManual(object obj)
        {
            string url = "https://www.vendor.example/help-mm/overview.html?en-from=mmm2.0-free";
            // The configuration is reread on every call, and a help_url entry in appSettings
            // overrides the built-in address.
            System.Configuration.Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string key = "help_url";
            if (cfa.AppSettings.Settings.AllKeys.Contains(key) == true)
            {
                url = cfa.AppSettings.Settings[key].Value;
            }
            
            _gAService?.RecordBehavior(new ManualTrim());
            WebUriUtil.OpenUriBySystemDefaultBrowser(url, this.m_logger);
        }

        private void DoCmdAbout(object obj)
        {
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private void DoCmdFeedback(object obj)
        {
            string url = "https://www.vendor.example/feedback/mm/user-feedback.html?en-from=mmm2.3-free";
            System.Configuration.Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The feedback_url setting overrides the default; if it is present but empty, the
            // empty check below ends the command with a warning.
            if (cfa != null)
            {
                string key = "feedback_url";
                if (cfa.AppSettings.Settings.AllKeys.Contains(key) == true)
                {
                    url = cfa.AppSettings.Settings[key].Value;
                }
            }
            if (string.IsNullOrEmpty(url))
            {
                this.m_logger.Log(LogType.Warn, "feedback url is empty");
                return;
            }

            // Add log to the attachment
            bool isattachLog = false;
            if (cfa.AppSettings.Settings.AllKeys.Contains("IsWriteUserData"))
            {
                // Only the exact value "1" turns on sending logs; any other value or a missing key
                // opens the web page instead.
                isattachLog = cfa.AppSettings.Settings["IsWriteUserData"].Value == "1";
            }
            if (isattachLog)
            {
                var paths = new[] { PathUtils.LogPath, PathUtils.BackupPath };

                // The report uses the log and backup folders as attachments and the cache path,
                // and is uploaded with the FTP settings held by FTPUtl.
                FeedbackManage feedback_tool = new FeedbackManage(url);

                feedback_tool.SoftwareSign = "mm";
                feedback_tool.FtpUrl = FTPUtl.Rpt_Url;
                feedback_tool.FtpUser = FTPUtl.Rpt_User;
                feedback_tool.FtpPwd = FTPUtl.Rpt_Pwd;
                try
                {
                    feedback_tool.Feedback(PathUtils.CachePath, paths);
                    // The behaviour is recorded only when Feedback returns without throwing; a
                    // failure is logged and otherwise ignored.
                    _gAService?.RecordBehavior(new MovieMaker.GAService.Models.Feedback());
                }
                catch (Exception ex)
                {
                    this.m_logger.Log(LogType.Error, "request feedback fail", ex);
                }
            }
            else
            {
                string urlArg = "?";
                // Appends the flag with the correct separator. A URL that already has a query gets
                // "&attachid=false", and one without a query gets "?attachid=false".
                if (url.Contains(urlArg))
                {
                    urlArg = "&";
                }
                WebUriUtil.OpenUriBySystemDefaultBrowser(url + urlArg + "attachid=false", this.m_logger);
            }
        }

        private void DoCmdCheckForUpdate(object obj)
        {
            _gAService?.RecordBehavior(new Checkupdate());
            SingletonBase<ApplicationUpdate>.Instance.ShowCheckUpdateWindow(Application.Current.MainWindow);
        }

        /// <summary>
        /// Handles File &gt; Exit (null argument) and shell close events, which arrive as
        /// CancelEventArgs or ExecutedRoutedEventArgs.
        /// </summary>
        private void DoCmdExit(object obj)
        {
            if (null == obj)
            {
                this.m_logger.Log(LogType.Warn, "file exit menu close moviemaker");
            }
            bool isCanceled = false;
            // Must come before the flag is read, because OnSaveProject sets Handled or Cancel on
            // this same object during the send. With a null argument there is no flag, so the exit
            // goes ahead whatever the save returned.
            Messenger.Default.Send(obj, MessageTokenType.SaveProject);
            if (null != obj)
            {
                isCanceled = obj is System.Windows.Input.ExecutedRoutedEventArgs ? (obj as System.Windows.Input.ExecutedRoutedEventArgs).Handled : (obj as CancelEventArgs).Cancel;
            }
            if (false == isCanceled)
            {
                // 发送提示框消息
                Messenger.Default.Send(string.Empty, MessageTokenType.ClosingApp);
                // Runs only when nothing cancelled the close: it deletes the engine's project
                // file, clears ProjectProcess and then stops the application context.
                ApiClient.DeleteProjectFile();
                ProjectProcess.Instance.Clear();
                SingletonBase<AppContextManager>.Instance.Stop();
            }
        }

        /// <summary>
        /// Opens a project file (Item2: it is an autosave). A template project goes to the template
        /// editor; any other becomes the current project, and its missing online materials are
        /// offered for download.
        /// </summary>
        private void OnOpenProject(Tuple<string, bool> project)
        {
            // A changed project is saved or discarded first. A closed prompt or failed save leaves
            // the current project open and ignores the request.
            if (!AskSaveChanges())
            {
                return;
            }
            // The engine decides from the file whether it is a template project. Such files never
            // become the current project and skip the missing-material check.
            if ((bool)Entry.Instance.CallApi(new RequestEntity { Path = "ProjectManage.CheckTemplateProject", Data = project.Item1 }).Data)
            {
                new TemplateProjectManage().OpenProject(project.Item1, project.Item2, Application.Current.MainWindow);
                return;
            }

            // Called before the engine opens a project, as in OnCreateProject and on exit.
            ApiClient.DeleteProjectFile();
            var lostMaterials = ApiClient.OpenProject(project.Item1, project.Item2);
            // Null means the engine could not open the file at all. An empty list means it opened
            // with every material present.
            if (lostMaterials == null)
            {
                this.m_logger.Log(LogType.Error, $"open project [{project.Item1}] fail");
                this.m_dialogService.ShowMessageDialog(new DialogOptions() { DialogTitle = "Error", Buttons = ButtonType.Ok,
                    DialogMessage = $"Cannot open project {Path.GetFileNameWithoutExtension(project.Item1)}.{Environment.NewLine}It has been moved or is missing." });
                return;
            }
            if (lostMaterials.Count > 0)
            {
                // Only a non-empty list of missing online materials is forwarded, so the download
                // offer appears only when something is actually missing.
                Messenger.Default.Send(lostMaterials, MessageTokenType.FindLostOnlineResources);
            }
        }

        private void OnCreateProject(AspectRatioModel aspectRatioModel)
        {
            if (!AskSaveChanges())
            {
                return;
            }
            // Runs after AskSaveChanges has cleared the way, so a refused prompt leaves the
            // current project untouched.
            ApiClient.DeleteProjectFile();
            ApiClient.CreateProject(aspectRatioModel);
        }

        /// <summary>
        /// File > Save and File > Exit (null) save the project; a close event (CancelEventArgs or
        /// ExecutedRoutedEventArgs) first asks about a changed project. A closed prompt, a
        /// cancelled save dialog or a save the engine refuses cancels the close.
        /// </summary>
        private void OnSaveProject(object closeEvent)
        {
            // A null argument means an explicit save; any event argument only prompts when the
            // project has changed, so an unchanged project closes without a question.
            bool done = closeEvent == null ? SaveCurrentProject() : AskSaveChanges();
            if (!done && closeEvent is ExecutedRoutedEventArgs)
            {
                (closeEvent as ExecutedRoutedEventArgs).Handled = true;
            }
            else if (!done && closeEvent is CancelEventArgs)
            {
                (closeEvent as CancelEventArgs).Cancel = true;
            }
        }

        private void OnSaveProjectAs(string param)
        {
            string savePath = AskProjectPath();
            // A cancelled dialog returns null and nothing is saved. An engine refusal is only
            // logged, and nothing is reported back to the user.
            if (savePath != null && !ApiClient.SaveProjectAs(savePath))
            {
                this.m_logger.Log(LogType.Warn, $"save project as [{savePath}]: the engine did not save its project");
            }
        }

        /// <summary>
        /// True when the project may be left: it is unchanged, or the user answered No, or Yes and
        /// it was saved.
        /// </summary>
        private bool AskSaveChanges()
        {
            if (!this.m_projectManager.Changed)
            {
                return true;
            }
            bool? answer = this.m_dialogService.ShowMessageDialog(new DialogOptions() { DialogTitle = "Save", Buttons = ButtonType.YesNo,
                DialogMessage = "Do you want to save the changes to the current project?" });
            // Worked through: Changed and "No" gives answer false, so the result is true without
            // saving. "Yes" gives true only if the save succeeds. A prompt closed without an
            // answer gives null, so the result is false.
            return answer == false || (answer == true && SaveCurrentProject());
        }

        /// <summary>
        /// Saves the project where it was saved; a never-saved project asks for a path first.
        /// False when that dialog is cancelled or the engine does not save.
        /// </summary>
        private bool SaveCurrentProject()
        {
            // The current path is kept for a project that has been saved before; Saved false
            // replaces it with the user's choice.
            string savePath = ProjectManagerImpl.Instance.CurrentProject?.SavePath;
            if (!this.m_projectManager.Saved)
            {
                savePath = AskProjectPath();
                if (savePath == null)
                {
                    return false;
                }
            }
            if (!ApiClient.SaveProject(savePath))
            {
                this.m_logger.Log(LogType.Warn, $"save project [{savePath}]: the engine did not save its project");
                return false;
            }
            return true;
        }

        private string AskProjectPath()
        {
            // Suggests the current file name without its extension; with no current project or
            // path the suggestion is null. A null return means the dialog was cancelled.
            return this.m_fileOpration.SaveFileByCommDialog(string.Empty, "(file)|*.mmm", "Save Project",
                Path.GetFileNameWithoutExtension(ProjectManagerImpl.Instance.CurrentProject?.SavePath), ".mmm");
        }

        private void DoLincenseCommand(object param)
        {
            // A null payload; the license window is opened by whatever handles this token.
            Messenger.Default.Send<object>(null, MessageTokenType.LicenseKeyWindow);
        }

        private void ImportFromPCCommand(object param)
        {
            Messenger.Default.Send("", MessageTokenType.ImportFromPC);
        }
    }
}
