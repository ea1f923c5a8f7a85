/*
 * Registers the transition settings page: Initialize creates a TransitionSetView and has the
 * injected navigation service load it, and SortIndex is fixed at 999.
 */
using MovieMaker.Infrastructure.Interfaces;

namespace WelteTra.Modules.TransitionSetModule
{
    /// <summary>
    ///     转场设置页初始化入口类
    /// </summary>
    public class TransitionSetModule
    {
        private readonly INavigationService m_navService;

        public TransitionSetModule(INavigationService nav)
        {
            m_navService = nav;
        }

        public int SortIndex
        {
            get { return 999; }
        }

        public void Initialize()
        {
            var view = new TransitionSetView();
            m_navService.LoadModuleView(view);
        }
    }
}
