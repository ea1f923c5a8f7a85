using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;
using System;

namespace WelteTra.Modules.TemplateModule
{
    public class TemplateModule : IModule
    {
        private readonly INavigationService m_navService;
        private readonly ILog m_loger;
        private readonly IUserOperateData m_userOptData;
        private readonly IDialogService m_dialogService;

        /// <summary>
        /// Position of this module among the registered modules.
        /// </summary>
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
            menu.MenuDelegateCommand = new CommandBase(ShowModuleExecute_EventHandler, CanShowModuleExecute_EventHandler);
            // Registers the template window as a sub-system top menu entry, styled by
            // TemplateMainWindowStyle_MenuStyle.
            menu.MenuCommandInfo = new MenuInfo(90, 90,
                "子系统", null, "TemplateMainWindowStyle_MenuStyle", "TemplateModule");
            menu.MenuCommandInfo.MenuType = TopMenuType.SubSystemMenu;

            m_navService.SetNavigationMetadata(new MenuCommand[] { menu });
            System.Console.WriteLine(">> TemplateModule Initialize Complete.");
        }

        /// <summary>
        /// The menu entry is always enabled.
        /// </summary>
        private bool CanShowModuleExecute_EventHandler(object obj)
        {
            return true;
        }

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
    }
}
