/*
 * Hosts the effect module's view. Messages sent under the effect mouse-move token log a debug line
 * for each model and then start a WPF drag-and-drop carrying the MaterialModel list. The IView
 * members name the module and its host region.
 */
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelteTra.Modules.EffectModule
{
    /// <summary>
    /// EffectMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EffectMainWindow : UserControl, IView
    {
        public EffectMainWindow()
        {
            this.InitializeComponent();
            Messenger.Default.Register<List<MaterialModel>>(this, EffectMsgTokenType.Effect_Token_MouseMove
                , new Action<List<MaterialModel>>(this.DoMouseMove));
        }
        private void DoMouseMove(IEnumerable<MaterialModel> models)
        {
            // Logs each model's display name and category before the drag starts, so every drag
            // attempt leaves a record even if nothing is dropped.
            foreach (MaterialModel clip_item in models)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.DEBUG, "Drop Effect name(" + clip_item.DisplayName + ") category(" + clip_item.Category + ")");
            }
            DragDrop.DoDragDrop(this,  models, DragDropEffects.All);
        }

        #region IView 成员

        public string ModuleName
        {
            get { return "EffectModule"; }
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
