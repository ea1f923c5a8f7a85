/*
 * Registers the transition view as a navigable module. The constructor stores injected services;
 * Initialize creates the view, publishes a single menu command to the navigation service, and
 * attaches a freshly loaded view model as the view's data context. Running the menu command asks
 * the navigation service to load that same view instance. Initialize must run before the command
 * fires, since m_view is assigned only there.
 */
using System;
using System.Windows;
using MovieMaker.Models.Base;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Models.Model;

using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.LogFactory.ITF;
using WelteTra.Infrastructure;

namespace WelteTra.Modules.TransitionModule
{
    public class TransitionModule : IModule
    {
        readonly INavigationService m_navService;
        readonly ILog m_loger;
        readonly IUserOperateData m_userOptData;
        readonly IDialogService m_dialogService;


        public int SortIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// Created once in Initialize and reused on every menu invocation, so the view and its data
        /// context persist between displays.
        /// </summary>
        private IView m_view;

        [Setup]
        public TransitionModule(INavigationService navService, ILog loger, IUserOperateData userOptData, IDialogService dialogService)
        {
            m_navService = navService;
            m_loger = loger;
            m_userOptData = userOptData;
            m_dialogService = dialogService;
        }

        public void Initialize()
        {
            m_view = new TranMainWindow();
            // The menu info passes the view's ModuleName, tying this entry to the view it opens.
            var cmd = new MenuCommand()
            {
                MenuDelegateCommand = new CommandBase(ShowModuleExecute_EventHandler, CanShowModuleExecute_EventHandler),
                MenuCommandInfo = new MenuInfo(90, 90, "子系统", null, "TransitionMainWindowStyle_MenuStyle", m_view.ModuleName)
                {
                    MenuType = TopMenuType.Item2,
                }
            };
            m_navService.SetNavigationMetadata(new MenuCommand[] { cmd });
            var viewModel = new ViewModels.TranMainWindowVM();
            viewModel.LoadData();
            ((TranMainWindow)m_view).DataContext = viewModel;

            Console.WriteLine(">> TransitionModule Initialize Complete.");
        }

        bool CanShowModuleExecute_EventHandler(object obj)
        {
            // Always returns true, so the menu entry is never disabled.
            return true;
        }

        void ShowModuleExecute_EventHandler(object obj)
        {
            m_navService.LoadModuleView(m_view);
        }
    }
}
