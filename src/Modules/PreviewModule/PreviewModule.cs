/*
 * Module that, on Initialize, creates a PreviewPlayer and passes it to the navigation service to
 * be loaded into its region container. SortIndex always returns 999. Only the navigation service
 * is injected.
 */
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Events;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Base;
using System;

namespace WelteTra.Modules.PreviewModule
{
    public class PreviewModule : IModule
    {
        private readonly INavigationService m_navService;

        public int SortIndex
        {
            get {  return 999; }
        }
              
        [Setup]
        public PreviewModule(INavigationService nav)
        { 
            m_navService = nav;          
        }

        public void Initialize()
        {
            // Each Initialize call creates a new player instance.
            PreviewPlayer pp = new PreviewPlayer(); 
            //把预览播放器载入到区域容器里面
            m_navService.LoadModuleView(pp);
            Console.WriteLine(">> PreviewModule Initialize Complete.");
        }     
    }
}
