/*
 * Registers the player module: on initialization it creates the player main view and hands it to
 * the navigation service received in the constructor, then writes a completion line to the
 * console.
 */
using System;

using MovieMaker.Infrastructure.Attributes;
using MovieMaker.Infrastructure.Interfaces;

namespace WelteTra.Modules.PlayerMainModel
{
    public class PlayerMainModule : IModule
    {
        private readonly INavigationService m_navService;
        [SetupAttribute]
        public PlayerMainModule(INavigationService nav)
        {
            this.m_navService = nav;
        }

        public int SortIndex
        {
            get
            {
                // A fixed sort index that the module host uses to order this module.
                return 999;
            }
        }

        public void Initialize()
        {
            PlayerMainView playerMainView = new PlayerMainView();
            this.m_navService.LoadModuleView(playerMainView);
            System.Console.WriteLine(">> PlayerModule Initialize Complete.");
        }
    }
}
