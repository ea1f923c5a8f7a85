using MovieMaker.Models;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelteTra.Modules.MediaModule
{
    /// <summary>
    /// The "Media" tab of the material library: the media list (My Album, Videos, Music,
    /// Pictures) and its Delete button. Its view model sends the dragged media under
    /// MediaMsgTokenType.Media_Token_MouseMove and this view starts the drag.
    /// </summary>
    public partial class MediaMainWindow : UserControl
    {
        public MediaMainWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<List<MaterialModel>>(this, MediaMsgTokenType.Media_Token_MouseMove
                , new Action<List<MaterialModel>>(this.DoMouseMove));
        }

        /// <summary>
        /// Blocks until the drop finishes or is cancelled.
        /// </summary>
        private void DoMouseMove(IEnumerable<MaterialModel> models)
        {
            DragDrop.DoDragDrop(this, models, DragDropEffects.All);
        }
    }
}
