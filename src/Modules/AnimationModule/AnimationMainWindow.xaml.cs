/*
 * Hosts the animation module's view and turns drag requests from its view model into WPF
 * drag-and-drop operations. The IView members name the module and the region the navigation host
 * places it in.
 */
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelteTra.Modules.AnimationModule
{
    /// <summary>
    /// Interaction logic for AnimationMainWindow.xaml
    /// </summary>
    public partial class AnimationMainWindow : UserControl, IView
    {
        public AnimationMainWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<List<MaterialModel>>(this, AnimationMsgTokenType.Animation_Token_MouseMove
                 , new Action<List<MaterialModel>>(this.DoMouseMove));
        }
        private void DoMouseMove(IEnumerable<MaterialModel> models)
        {
            // DoDragDrop blocks until the drag ends, and the list as sent by the view model is the
            // drag payload a drop target receives.
            DragDrop.DoDragDrop(this, models, DragDropEffects.All);
        }
        #region IView 成员

        public string ModuleName
        {
            get { return "AnimationModule"; }
        }

        public string RegionName
        {
            get { return RegionNames.MainRegion; }
        }

        public void Activate()
        {
        }
        #endregion 成员
    }

}
