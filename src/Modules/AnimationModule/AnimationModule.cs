/*
 * Registers the animation subsystem with the application shell. The constructor receives its
 * services by injection, and Initialize builds the view, publishes a built-in menu command that
 * shows it, and attaches a freshly loaded view model. Executing the command hands the same view
 * instance to the navigation service each time, so the view keeps its state between visits.
 */
using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;

namespace WelteTra.Modules.AnimationModule
{
    public class AnimationModule : IModule
    {
        private readonly INavigationService m_navService;
        private readonly ILog m_loger;
        private readonly IUserOperateData m_userOptData;
        private readonly IDialogService m_dialogService;
        private IView m_view;

        public int SortIndex
        {
            get
            {
                // Constant sort value; the effect module returns 2 for the same property.
                return 4;
            }
        }
        [Setup]
        public AnimationModule(INavigationService navService, ILog loger, IUserOperateData userOptData, IDialogService dialogService)
        {
            this.m_navService = navService;
            this.m_loger = loger;
            this.m_userOptData = userOptData;
            this.m_dialogService = dialogService;
        }

        public void Initialize()
        {
            // The view must exist before the menu info is built, because its ModuleName is passed
            // to MenuInfo.
            this.m_view = new AnimationMainWindow();
            var showCmd = new MenuCommand();
            showCmd.MenuDelegateCommand = new CommandBase(this.ShowModuleExecute_EventHandler, this.CanShowModuleExecute_EventHandler);
            showCmd.MenuCommandInfo = new MenuInfo(90, 90, "子系统", null, "AnimationMainWindowStyle_MenuStyle", this.m_view.ModuleName) { MenuType = TopMenuType.Builtin };

            this.m_navService.SetNavigationMetadata(showCmd);
            var _vm = new ViewModels.AnimationMainWindowVM();
            // LoadData runs synchronously in this view model, so categories are filled before the
            // view is given it as DataContext.
            _vm.LoadData();
            ((this.m_view) as AnimationMainWindow).DataContext = _vm;
        }

        private bool CanShowModuleExecute_EventHandler(object obj)
        {
            return true;
        }

        private void ShowModuleExecute_EventHandler(object obj)
        {
            this.m_navService.LoadModuleView(this.m_view);
        }
    }
}
