/*
 * Creates the music-setting view and hands it to the injected navigation service to load, in a
 * single step at initialization.
 */
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Common.Base;
using System.Windows;
using System.Windows.Controls;
using MovieMaker.Bll.Base.DatabaseLogics;
using MovieMaker.Infrastructure;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Controllers;
using MVVMLight.Messaging;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Dialog;
using System.Dynamic;
using MovieMaker.Bll.Services;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.ViewModels;
using MovieMaker.Infrastructure.Commands;
using MovieMaker.Infrastructure.Attributes;

using MovieMaker.Common.Utls;
using MovieMaker.StoryTimeline.TimeLine;
using MovieMaker.Models.JsonModels;
using MovieMaker.StoryTimeline.Extensions;

namespace WelteTra.Modules.MusicSetingModule
{
    internal class MusicSetingModule
    {
        private readonly INavigationService m_navService;

        public MusicSetingModule(INavigationService nav)
        {
            m_navService = nav;
        }

        /// <summary>
        /// Sort key for module ordering; 999 is far above the PanAndZoom module's 5, so this module
        /// comes later wherever ascending SortIndex decides order.
        /// </summary>
        public int SortIndex => 999; //排序

        /// <summary>
        /// Builds a fresh MusicSetingView on each call, so calling it twice loads a second,
        /// separate view instance.
        /// </summary>
        public void Initialize()
        {
            var musicSetingView = new MusicSetingView();
            m_navService.LoadModuleView(musicSetingView);
        }
    }
}
