/*
 * Registers the effect subsystem with the shell. The constructor stores the injected services, and
 * Initialize creates the view and publishes a built-in menu command whose execution loads that
 * single view through the navigation service. Initialize then attaches a view model whose LoadData
 * starts loading effects in the background.
 */
using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;

namespace WelteTra.Modules.EffectModule
{
    public class EffectModule : IModule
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
                // Constant sort value; the animation module returns 4 for the same property.
                return 2;
            }
        }
        [Setup]
        public EffectModule(INavigationService navService, ILog loger, IUserOperateData userOptData, IDialogService dialogService)
        {
            this.m_navService = navService;
            this.m_loger = loger;
            this.m_userOptData = userOptData;
            this.m_dialogService = dialogService;
        }

        public void Initialize()
        {
            this.m_view = new EffectMainWindow();
            var showCmd = new MenuCommand();
            showCmd.MenuDelegateCommand = new CommandBase(this.ShowModuleExecute_EventHandler, this.CanShowModuleExecute_EventHandler);
            showCmd.MenuCommandInfo = new MenuInfo(90, 90, "子系统", null, "EffectMainWindowStyle_MenuStyle", this.m_view.ModuleName) { MenuType = TopMenuType.Builtin };

            this.m_navService.SetNavigationMetadata(showCmd);
            var _vm = new ViewModels.EffectMainWindowVM();
            // LoadData returns before the effects finish loading, because that view model does the
            // work on a Task; categories appear as the task adds them.
            _vm.LoadData();
            ((this.m_view) as EffectMainWindow).DataContext = _vm;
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
