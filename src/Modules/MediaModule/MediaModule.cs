/*
 * Builds the media library panel once and publishes a menu entry that shows it. Initialize creates
 * the view, a view model that loads its data, and a one-tab container, then hands the navigation
 * service a command. Executing that command loads the stored view, so Initialize must run before
 * the entry is used.
 */
using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;
using MovieMaker.MaterialModule;
using MovieMaker.MaterialModule.Models;
using MovieMaker.MaterialModule.ViewModels;

namespace WelteTra.Modules.MediaModule
{
    /// <summary>
    /// The media library panel: a MaterialMainView whose one tab, "Media", lists the imported
    /// media and the music (MediaMainWindowVM).
    /// </summary>
    public class MediaModule : IModule
    {
        private readonly INavigationService m_navService;
        private readonly ILog m_loger;
        /// <summary>
        /// Null until Initialize assigns it; ShowModuleExecute_EventHandler passes it on unchecked.
        /// </summary>
        private IView m_view;

        public int SortIndex
        {
            get
            {
                return 0;
            }
        }
        [Setup]
        public MediaModule(INavigationService navService, ILog loger)
        {
            this.m_navService = navService;
            this.m_loger = loger;
        }

        public void Initialize()
        {
            // The view is created once and reused on every show, so the list keeps its state.
            var content = new MediaMainWindow();
            var _vm = new ViewModels.MediaMainWindowVM(this.m_loger);
            // Data is loaded before the view model becomes the DataContext, so the list's bindings
            // see it filled when they first attach.
            _vm.LoadData();
            content.DataContext = _vm;
            var material = new MaterialVM();
            material.MaterialItems.Add(new MaterialItem("Media", content));
            // Selects the single tab just added, index 0, so the container opens on Media.
            material.CurrentMaterialItem = material.MaterialItems[0];
            this.m_view = new MaterialMainView { DataContext = material };

            var showCmd = new MenuCommand();
            showCmd.MenuDelegateCommand = new CommandBase(this.ShowModuleExecute_EventHandler, this.CanShowModuleExecute_EventHandler);
            // Reads ModuleName from m_view, so the view must already be built above this line.
            showCmd.MenuCommandInfo = new MenuInfo(90, 90, "子系统", null, "MediaMainWindowStyle_MenuStyle", this.m_view.ModuleName) { MenuType = TopMenuType.Builtin };
            this.m_navService.SetNavigationMetadata(showCmd);
        }

        private bool CanShowModuleExecute_EventHandler(object obj)
        {
            // The panel can always be shown.
            return true;
        }

        private void ShowModuleExecute_EventHandler(object obj)
        {
            // Passes the same view instance on every call.
            this.m_navService.LoadModuleView(this.m_view);
        }
    }
}
