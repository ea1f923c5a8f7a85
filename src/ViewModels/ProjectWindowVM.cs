/*
 * View model of the project start window. It lists recent projects and opens one from that list or
 * through a file dialog. It can also start a blank or template project and picks the aspect ratio
 * for a new project. Opening a regular project does not load it here: the path and auto-save flag
 * are stored and CloseProjectWindow is sent. CloseProject later either sends OpenProject with that
 * path or creates a new project with the selected aspect ratio. Template projects are opened
 * directly by TemplateProjectManage, and the window stays open while its recent list reloads in
 * the background.
 */
using WelteTra.Properties;

using WelteTra.Utils;
using WelteTra.DialogViews;

using MovieMaker.Bll.Services;

using MovieMaker.Bridge;

using MovieMaker.Bridge.Models;

using MovieMaker.GAService.ITF;

using MovieMaker.GAService.Models;


using MovieMaker.Infrastructure.Interfaces;


using MovieMaker.LogFactory;

using MovieMaker.LogFactory.ITF;

using MovieMaker.Models;

using MovieMaker.Models.Base;

using MovieMaker.Models.Model;

using MovieMaker.Models.Model.EnumType;

using MovieMaker.Models.Model.ProjectManagementModel;

using MovieMaker.Models.Model.RatioModel;

using MovieMaker.MVVM;


using MovieMaker.StoryTimeline;


using MovieMaker.TemplateModule;

using MovieMaker.TemplateModule.TemplateProject;

using MovieMaker.UICommon;

using MovieMaker.UICommon.Dialog;

using MovieMaker.UICommon.ITF;

using MVVMLight.Messaging;

using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;


using System.IO;

using System.Linq;

using System.Threading;

using System.Threading.Tasks;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using System.Windows.Interop;


using System.Windows.Media.Animation;

using MovieMaker.DependencyInjection;



namespace WelteTra.ViewModels
{
    public class ProjectWindowVM : ViewModelBase
    {
        #region field parameter
        private RecentProjectModel _SelectedItem;
        private string _SearchText;
        private ILog _Logger;
        private IGAService _gAService;
        private IDialogService _DialogService;
        private IFileOpration _FileOperation;
        private IShowModalBox _ShowModalBox;
        private SynchronizationContext _Context;
        private string _ProjectFile;
        private bool _AutoSave;
        private IList<AspectRatioModel> _AspectRatioList;
        private AspectRatioModel _SelectedAspectRatio;
        private IUserOperateData _UserOperateData;
        /// <summary>
        /// Starts true, but InitData overwrites it from the stored ad preference, as the inverse of
        /// ShowAD.
        /// </summary>
        private bool _IsPromotion = true;
        #endregion

        #region property
        public bool IsPromotion
        {
            get => _IsPromotion;
            set
            {
                if (value != _IsPromotion)
                {
                    _IsPromotion = value;
                    OnPropertyChanged("IsPromotion");

                    // The stored preference is the inverse of this flag: promotion on means ShowAD
                    // is false. Each real change is also reported to the analytics service.
                    UserPreferencesService.ShowAD = !value;
                    RecodeADAction();
                }
            }
        }

        #region --search--

        /// <summary>
        /// Setting the text does not filter anything; the list is searched only when SearchCmd
        /// sends the text.
        /// </summary>
        public string SearchTxt
        {
            get => _SearchText;
            set
            {
                if (value == _SearchText)
                {
                    return;
                }

                _SearchText = value;
                OnPropertyChanged(() => SearchTxt);
            }
        }

        #endregion

        #region --recent project--

        public RecentProjectModel SelectedItem
        {
            get => _SelectedItem;
            set
            {
                if (value == _SelectedItem)
                {
                    return;
                }

                _SelectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        public IList<AspectRatioModel> AspectRatioList => _AspectRatioList;
        public AspectRatioModel SelectedAspectRatio
        {
            get { return _SelectedAspectRatio; }
            set
            {
                // SetProperty returns true only on a change, so choosing the same ratio again
                // records nothing.
                if (SetProperty(ref _SelectedAspectRatio, value))
                {
                    RecordOperateOfAspectRatio();
                }
            }
        }
        public ObservableCollection<RecentProjectModel> ItemDatas { get; private set; }
        #endregion

        /// <summary>
        /// Only read here, as the owner window passed to the template project manager; callers
        /// assign it.
        /// </summary>
        internal Window CurrentWindow { private get; set; }

        #endregion

        #region command

        public ICommand SearchCmd { get; private set; }

        public ICommand OpenProject { get; private set; }

        public ICommand CmdOpenProjectLeft { get; private set; }

        public ICommand CmdNewProject { get; private set; }

        public ICommand CmdMovieTemplate { get; private set; }
        #endregion
        #region construct

        public ProjectWindowVM(ILog logger,
            IDialogService dialogService,
            IFileOpration fileOpration,
            IShowModalBox showModalBox,
            IUserOperateData userOperateData,
            IGAService gAService)
        {
            _Logger = logger;
            _DialogService = dialogService;
            _FileOperation = fileOpration;
            _ShowModalBox = showModalBox;
            _UserOperateData = userOperateData;
            _gAService = gAService;
            // InitData has to come first: it creates ItemDatas, which LoadData fills, and captures
            // the synchronization context later used to post results and show messages.
            InitData();

            InitCommand();
            // The recent list is first loaded synchronously on the constructing thread.
            LoadData();
            InitAspectRatio();

            
        }
        #endregion
        #region commands of implementation
        private void DoCmdMovieTemplate(object obj)
        {
            // Clearing the path makes CloseProject take the create-project branch rather than
            // reopening a file.
            _ProjectFile = string.Empty;
            Messenger.Default.Send<string>(string.Empty, MessageTokenType.CloseProjectWindow);
            var templateMain = new WelteTra.Modules.TemplateModule.TemplateMainWindow(false);
            // The template window is shown after the close message is sent, and ShowModalBoxAsync
            // is not awaited.
            _ShowModalBox.ShowModalBoxAsync(templateMain);
        }


        private void DoCmdNewProject(object obj)
        {
            _ProjectFile = string.Empty;
            Messenger.Default.Send(string.Empty, MessageTokenType.CloseProjectWindow);
        }

        private void DoCmdOpenProjectLeft(object obj)
        {
            // Only a selection of exactly one .mmm or .tpl file is opened; cancelling the dialog
            // or picking several files does nothing.
            var result = _FileOperation.GetFilesByCommDialog("(Project File)|*.mmm;*.tpl");
            if (result == null || result.Count != 1)
            {
                return;
            }

            // A project opened through the dialog is never treated as an auto-save.
            OpenProjectFile(result.FirstOrDefault(), false);
        }

        private void DoCmdOpenProject(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }

            // A failed entry has already been reported, and possibly removed, inside
            // VerifyRecentProject.
            if (!VerifyRecentProject(SelectedItem))
            {
                return;
            }
            // An entry can pass verification and still point to a file that is gone, which gets
            // its own error message.
            if (File.Exists(SelectedItem.SavePath))
            {
                OpenProjectFile(SelectedItem.SavePath, SelectedItem.IsAutoSave);
            }
            else
            {
                ShowMsg($"Cannot open object {SelectedItem.Name}.{Environment.NewLine}It has been moved or is missing.");
            }
        }

        private void DoCmdSearch(object obj)
        {
            // The search text is broadcast under RecentProjectChanged; filtering is done by the
            // receiver, not by this class.
            Messenger.Default.Send(SearchTxt, MessageTokenType.RecentProjectChanged);
        }

        private void RecodeADAction()
        {
            // The event carries the new promotion state; nothing is recorded when no analytics
            // service was injected.
            _gAService?.RecordBehavior(new ADActionBtnClick(_IsPromotion));
        }
        #endregion

        #region initialization
        private void InitAspectRatio()
        {
            _AspectRatioList = ApiClient.GetAspectRatioModelList();
            // Starts from the ratio the API returns for Size.Empty. Assigning the field skips the
            // setter's recording, so the single call below records the starting ratio once.
            _SelectedAspectRatio = ApiClient.GetAspectRatioModel(Size.Empty);
            RecordOperateOfAspectRatio();
        }

        private void RecordOperateOfAspectRatio()
        {
            // Needs a selected ratio, because its Name goes into the recorded text.
            _UserOperateData.GeneralOperate($"aspect ratio[{_SelectedAspectRatio.Name}]", "project set aspect ratio", false);
        }

        private void InitData()
        {
            SearchTxt = string.Empty;
            ItemDatas = new ObservableCollection<RecentProjectModel>();
            // Set through the field so that startup neither writes the preference back nor records
            // an ad event.
            _IsPromotion = !UserPreferencesService.ShowAD;
            // Captured on the constructing thread; AsynLoadData posts to it and ShowMsg sends to
            // it, and both rely on it being the UI thread's context.
            _Context = SynchronizationContext.Current;
        }

        private void InitCommand()
        {
            SearchCmd = new CommandBase(DoCmdSearch);
            OpenProject = new CommandBase(DoCmdOpenProject);
            CmdOpenProjectLeft = new CommandBase(DoCmdOpenProjectLeft);
            CmdNewProject = new CommandBase(DoCmdNewProject);
            CmdMovieTemplate = new CommandBase(DoCmdMovieTemplate);
        }
        #endregion

        #region recent project
        private void LoadData()
        {
            var recentProjects = GetRecentProjects();
            AddRecentProject(recentProjects);
        }

        private Task AsynLoadData()
        {
            // The API call runs on the thread pool, and the result is posted back to the captured
            // context, so the bound ItemDatas is only changed on that context's thread.
            return Task.Run(() =>
            {
                var recentProjects = GetRecentProjects();
                _Context.Post((projects) =>
                {
                    // Post passes the list as object state; a null result just clears the list.
                    var loadedProjects = projects as List<RecentProjectModel>;
                    AddRecentProject(loadedProjects);
                }, recentProjects);
            });
        }

        private void AddRecentProject(List<RecentProjectModel> rectentProjects)
        {
            // The list is replaced as a whole: it is cleared, then refilled in the order returned,
            // and a null list leaves it empty.
            ItemDatas.Clear();
            rectentProjects?.ForEach(k =>
            {
                ItemDatas.Add(k);
            });
        }
        
        private List<RecentProjectModel> GetRecentProjects()
        {
            // Returns null when the call gives no response or its Data is not a
            // List<RecentProjectModel>.
            return Entry.Instance.CallApi(new RequestEntity() { Path = "RecentProject.LoadRecentProject" })?.Data as List<RecentProjectModel>;
        }
        #endregion


        /// <summary>
        /// verify that the recent project can be opened.
        /// </summary>
        /// <param name="recentProjectModel">resource for verify.</param>
        private bool VerifyRecentProject(RecentProjectModel recentProjectModel)
        {
            // An entry counts as openable only when it is non-null and flagged CanUse; the caller
            // checks the file itself.
            bool verifyResult = recentProjectModel != null && recentProjectModel.CanUse;
            if (!verifyResult)
            {
                var errorMsg = $"Cannot open project {recentProjectModel.Name}.{Environment.NewLine}It has been moved or is missing.";
                // Cleanup runs only if the dialog returns true (OK); any other answer leaves the
                // entry in place. False is returned either way.
                if (_DialogService.ShowView(new InfoMessageView(errorMsg), new DialogOptions() { DialogTitle = "Error", Buttons = ButtonType.Ok }) == true)
                {
                    // The folder of CppSavePath is deleted recursively, while the recent-list
                    // removal is keyed by SavePath.
                    var projectDirecotry = System.IO.Path.GetDirectoryName(recentProjectModel.CppSavePath);
                    ItemDatas.Remove(recentProjectModel);
                    Entry.Instance.CallApi(new RequestEntity() { Path = "RecentProject.RemoveRecentProject", Data = recentProjectModel.SavePath });
                    if (System.IO.Directory.Exists(projectDirecotry))
                    {
                        try
                        {
                            // A failed delete is logged and swallowed; by then the entry has
                            // already been removed from the list and through the API.
                            Directory.Delete(projectDirecotry, true);
                        }
                        catch(Exception ex)
                        {
                            _Logger.Log(LogType.Error, $"delete recent project[{recentProjectModel.SavePath}] directory[{projectDirecotry}] fail", ex);
                        }
                    }
                }

            }

            return verifyResult;
        }

        private void OpenProjectFile(string projectFile, bool autoSave)
        {
            // Cleared first, so a template project, which is opened right here, leaves no path for
            // CloseProject to reopen.
            _ProjectFile = string.Empty;
            _AutoSave = autoSave;
            var requestEntity = new RequestEntity()
            {
                Path = "ProjectManage.CheckTemplateProject",
                Data = projectFile
            };

            // The API decides whether the file is a template project, and its Data is unboxed as
            // bool.
            bool isTemplateProject = (bool)Entry.Instance.CallApi(requestEntity).Data;
            if (isTemplateProject)
            {
                TemplateProjectManage templateProjectManage = new TemplateProjectManage();
                templateProjectManage.OpenProject(projectFile, autoSave, CurrentWindow);
                // The window stays open for template projects, and the reload is started without
                // being awaited.
                AsynLoadData();
            }
            else
            {
                _ProjectFile = projectFile;
                // For a regular project only the path is kept here; the window closes and
                // CloseProject sends it on.
                Messenger.Default.Send(string.Empty, MessageTokenType.CloseProjectWindow);
            }
        }

        private void ShowMsg(string msg)
        {
            // Send runs the dialog on the captured context and blocks the caller until it returns.
            _Context.Send(message =>
            {
                _DialogService.ShowMessageDialog(new DialogOptions() { DialogTitle = "Error", Buttons = ButtonType.Ok, DialogMessage = message.ToString() });
            }, msg);
        }

        internal void CloseProject()
        {
            // A stored path means a regular project was chosen; it is sent with its auto-save flag
            // as a tuple. Otherwise, including after a template project was opened here, a blank
            // project is created with the selected aspect ratio.
            if (!string.IsNullOrEmpty(_ProjectFile))
            {
                Messenger.Default.Send(new Tuple<string, bool>(_ProjectFile, _AutoSave), MessageTokenType.OpenProject);
            }
            else
            {
                ApiClient.CreateProject(SelectedAspectRatio);
            }
        }
    }
}
