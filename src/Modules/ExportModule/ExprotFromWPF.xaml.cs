using System;
using System.ComponentModel;
using System.Windows;
using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using WelteTra.DialogViews;

namespace WelteTra.Modules.ExportModule
{
    /// <summary>
    /// The export window: the player shows the project in playPanel while it is open, and the
    /// view model exports it. Closing hands the display back to the caller's player.
    /// </summary>
    public partial class ExprotFromWPF : Window
    {
        private readonly ExportFromWPFVM _vm;

        public ExprotFromWPF(ExportFromWPFVM vm, Window owner)
        {
            InitializeComponent();
            _vm = vm;
            DataContext = vm;
            Owner = owner;
        }

        /// <summary>Shows the window modally, then hands its result to the callback.</summary>
        public void ShowDialog(Action<bool?> closed)
        {
            closed(ShowDialog());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.ResetDisplay(true, (int)playPanel.Handle, playPanel.Width, playPanel.Height);
        }

        /// <summary>A running export keeps the window open unless the user aborts it.</summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_vm.IsExporting)
            {
                _vm.CancelCommand.Execute(null);
                e.Cancel = _vm.IsExporting;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _vm.Closed((int)playPanel.Handle);
            _vm.Dispose();
        }

        private async void btnExport_Click(object sender, RoutedEventArgs e)
        {
            bool done = await _vm.ExportProcessAsync(ShowMessage);
            if (done)
            {
                ShowMessage("Export completed.");
            }
        }

        private void ShowMessage(string message)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                SingletonBase<DialogService>.Instance.ShowMessageDialog(new DialogOptions()
                {
                    Buttons = ButtonType.OK,
                    DialogMessage = message
                });
            }));
        }
    }
}
