/*
 * Adds a sub-system menu entry that opens the template window, and registers a messenger handler
 * that opens saved template projects in the template editor. Initialize must run before either of
 * these works. The constructor only stores injected services. OpenTemplateProject pairs each clip
 * slot of the project's stages with one of its logged clips by index. It aborts with an error
 * dialog when the counts differ. Otherwise it blocks on the editor dialog and then disposes the
 * slot view models and the window.
 */
using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.Templates;
using MovieMaker.TemplateModule.TemplateProject;
using MVVMLight.Messaging;
using WelteTra.DialogViews;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelteTra.Modules.TemplateModule
{
    public class TemplateModule : IModule
    {
        private readonly INavigationService m_navService;
        private readonly ILog m_loger;
        private readonly IUserOperateData m_userOptData;
        private readonly IDialogService m_dialogService;

        public int SortIndex
        {
            get
            {
                return 5;
            }
        }

        [Setup]
        public TemplateModule( INavigationService navService, ILog loger, IUserOperateData userOptData, IDialogService dialogService)
        {
            m_navService = navService;
            m_loger = loger;
            m_userOptData = userOptData;
            m_dialogService = dialogService;
            
        }

        public void Initialize()
        {
            MenuCommand menu = new MenuCommand();
            // The command can always execute; its action is ShowModuleExecute_EventHandler.
            menu.MenuDelegateCommand = new CommandBase(ShowModuleExecute_EventHandler, CanShowModuleExecute_EventHandler);
            menu.MenuCommandInfo = new MenuInfo(90, 90,
                "子系统", null, "TemplateMainWindowStyle_MenuStyle", "TemplateModule");
            menu.MenuCommandInfo.MenuType = TopMenuType.SubSystemMenu;

            m_navService.SetNavigationMetadata(new MenuCommand[] { menu });
            // The message carries the project, a flag that becomes the editor's isupdate, and an
            // optional owner window.
            Messenger.Default.Register<Tuple<ProjectManagementModel, bool, System.Windows.Window>>(this, TemplateProjectManage.OpenTemplateProjectToken, OpenTemplateProject);
            System.Console.WriteLine(">> TemplateModule Initialize Complete.");
        }

        private bool CanShowModuleExecute_EventHandler(object obj)
        {
            return true;
        }

        /// <summary>
        /// Holds only the most recently opened template window; each menu execution replaces it.
        /// </summary>
        private System.Windows.Window m_view;

        /// <summary>
        /// Passes false so closing the window sends no C_EditWindowShow. ShowModalBoxAsync returns at
        /// once, so navigation goes back to the previous module while the window is shown.
        /// </summary>
        private void ShowModuleExecute_EventHandler(object obj)
        {
            m_view = new TemplateMainWindow(false);
            SingletonBase<WelteTra.AppStart.AppContextManager>.Instance.ShowModalBox.ShowModalBoxAsync(m_view);
            m_navService.RedirectToLastModule();
        }

        /// <summary>
        /// A saved template project (.tpl), already loaded into the template engine, opens in the
        /// template editor owned by the given window. Its stages come from the project as
        /// DoNextCmd builds them from a template (the Track0 sub clips of a photo album's
        /// composite), and each slot holds the project's clip. A restored autosave counts as
        /// changed, so closing asks to save it.
        /// </summary>
        private void OpenTemplateProject(Tuple<ProjectManagementModel, bool, System.Windows.Window> args)
        {
            ProjectManagementModel model = args.Item1;
            TemplateModel tplData = new TemplateModel() { ProjectFile = model.SavePath };
            TemplateEditViewModel tpEditVm = new TemplateEditViewModel() { ProjectModel = model };
            tpEditVm.Stages = TemplateModelExt.ToStageViewModel(tplData.Stages);
            // Flattens the slots in stage order and then clip order, so slot i is paired with clip
            // i below.
            List<ClipViewModel> clipVms = tpEditVm.Stages.SelectMany(a => a.Clips).ToList();
            // Takes the clips from the first operation log; no log or a null video list gives an
            // empty list, which fails the check below.
            List<AddClipContent> clips = model._OperationLogs.FirstOrDefault()?._videos ?? new List<AddClipContent>();
            // When the first clip is a composite, it is kept on the view model and its Track0 sub
            // clips, in their order, become the clips to pair.
            AddMultClipContent multi = clips.FirstOrDefault() as AddMultClipContent;
            if (multi != null)
            {
                tpEditVm.AddMultContent = multi;
                clips = multi.SubClips.Where(a => a.TrackID == "Track0").Cast<AddClipContent>().ToList();
            }
            // The counts must match so that each slot gets exactly one clip. For example, 3 slots
            // and 4 clips abort. The template context is closed before the error dialog is shown.
            if (clips.Count == 0 || clipVms.Count != clips.Count)
            {
                MovieMakerClient.TemplateContext.Close();
                SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                {
                    Buttons = ButtonType.OK,
                    DialogMessage = "Failed to load project. "
                });
                return;
            }
            for (int i = 0; i < clips.Count; i++)
            {
                // The same clip is set as both the template content and the current content of the
                // slot. ImportVideos receives the clips in slot order.
                clipVms[i].TpContentInfo = clips[i];
                clipVms[i].ContentInfo = clips[i];
                tpEditVm.ImportVideos.Add(clips[i]);
            }

            TemplateEditWindow window = new TemplateEditWindow(tpEditVm);
            window.isupdate = args.Item2 ? 1 : 0;
            if (args.Item3 != null)
            {
                window.Owner = args.Item3;
            }
            // ShowDialog blocks until the editor closes, so disposal happens only after the user
            // is done.
            window.ShowDialog();
            clipVms.ForEach(a => a.Dispose());
            window.Dispose();
        }
    }
}
