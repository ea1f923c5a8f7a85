/*
 * Registers the PanAndZoom page as a system-menu entry and loads the page only when that entry is
 * chosen. Initialize builds one view and one view model and binds them. It then hands the
 * navigation service a menu command whose execute handler loads that same stored view. The view
 * model begins loading its materials while Initialize runs, so the data can already be filling in
 * before the user opens the page.
 */
#region

using MovieMaker.Common;
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;
using MovieMaker.Models;
using MovieMaker.Models.Base;
using WelteTra.Modules.PanAndZoomModule.ViewModels;

#endregion

namespace WelteTra.Modules.PanAndZoomModule
{
    public class PanAndZoomModule : IModule
    {
        public int SortIndex => 5; //排序

        private readonly INavigationService m_navService;

        private readonly ILog m_loger;
        private readonly IUserOperateData m_userOptData;
        private readonly IDialogService m_dialogService;

        private IView m_view;

        /// <summary>
        /// All four services come in through the constructor and are stored in read-only fields;
        /// Initialize must run before the menu command can show anything, because m_view is only
        /// set there.
        /// </summary>
        [SetupAttribute]
        public PanAndZoomModule(INavigationService navService,
            ILog loger,
            IUserOperateData userOptData,
            IDialogService dialogService)
        {
            m_navService = navService;
            m_loger = loger;
            m_userOptData = userOptData;
            m_dialogService = dialogService;
        }

        public void Initialize()
        {
            m_view = new PanAndZoomView();
            var cmd = new MenuCommand();
            cmd.MenuDelegateCommand = new CommandBase(ShowModuleExecute_EventHandler, CanShowModuleExecute_EventHandler);
            // The last argument ties the menu entry to the view's ModuleName, which the navigation
            // metadata uses alongside the style key.
            cmd.MenuCommandInfo = new MenuInfo(90, 90, "子系统", null, "PanAndZoomViewStyle_MenuStyle", m_view.ModuleName);
            cmd.MenuCommandInfo.MenuType = TopMenuType.System;
            m_navService.SetNavigationMetadata(cmd);

            // LoadData returns at once and fills the categories on a worker thread, so the
            // DataContext is bound before the data is complete.
            var vm = new PanAndZoomVM();
            vm.LoadData();
            (m_view as PanAndZoomView).DataContext = vm;
        }

        /// <summary>
        /// The menu entry is always enabled.
        /// </summary>
        private bool CanShowModuleExecute_EventHandler(object obj)
        {
            return true;
        }

        /// <summary>
        /// Loads the single view created in Initialize, so repeated menu clicks reuse one view and
        /// its bound view model.
        /// </summary>
        private void ShowModuleExecute_EventHandler(object obj)
        {
            m_navService.LoadModuleView(m_view);
        }

    }
}
