/*
 * Registers a menu command whose execution opens a MusicSetView as a modal dialog. Initialize
 * builds the command with an always-true can-execute check and hands it to the navigation service;
 * when the command runs, a new parameterless view is shown, and once ShowDialog returns,
 * navigation goes back to the last module. Of the injected services, only the navigation service
 * is used here.
 */
using WelteTra.Modules.MusicSetModule;
using MovieMaker.Common.Base;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;
using System;
using System.Windows.Controls;

namespace WelteTra.Modules.MusicSetModule
{
    //音频设置窗体module
    public class MusiceSetModule
    {
        private readonly INavigationService m_navService;
        private readonly ILog m_loger;
        private readonly IUserOperateData m_userOptData;
        private readonly IDialogService m_dialogService;
        /// <summary>
        /// Holds the most recently opened dialog; each command run replaces it.
        /// </summary>
        private MusicSetView m_view;

        public int SortIndex
        {
            get{ return 7; }
        }

    

        public MusiceSetModule(INavigationService navService, ILog loger, IUserOperateData userOptData, IDialogService dialogService)
        {
            this.m_navService = navService;
            this.m_loger = loger;
            this.m_userOptData = userOptData;
            this.m_dialogService = dialogService;
           
        }


        public void Initialize()
        {
            MenuCommand cmd = new MenuCommand();
            // CanShowModuleExecute_EventHandler always returns true, so the menu command is never
            // disabled.
            cmd.MenuDelegateCommand = new CommandBase(ShowModuleExecute_EventHandler, CanShowModuleExecute_EventHandler);
            cmd.MenuCommandInfo = new MenuInfo(90, 90, "子系统", null, "ExportMainWindowStyle_MenuStyle", "ExportModule") { MenuType = TopMenuType.Item };
            m_navService.SetNavigationMetadata(cmd);
            Console.WriteLine(">> ExportModule Initialize Complete.");
        }


        bool CanShowModuleExecute_EventHandler(object obj)
        {
            return true;
        }
        void ShowModuleExecute_EventHandler(object obj)
        {
            // The parameterless constructor is used, so the dialog opens with no clip data and its
            // time reset to zero.
            m_view = new MusicSetView();
            m_view.ShowDialog();
            // Runs only after the modal dialog has closed, because ShowDialog blocks until then.
            m_navService.RedirectToLastModule();
        }
    }
}
