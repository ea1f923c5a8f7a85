using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DialogWindow = MovieMaker.Infrastructure.Entities.Dialog;

namespace MovieMaker.UICommon.Dialog
{
    /// <summary>
    /// Shows its dialogs in the shared Dialog window. The constructor creates no WPF object, so
    /// the service can be built on any thread; the Show methods run on the UI thread.
    /// </summary>
    public class DialogService : IDialogService
    {
        public bool? ShowMessageDialog(DialogOptions options)
        {
            return Show(new TextBlock { Text = options.DialogMessage, TextWrapping = TextWrapping.Wrap }, options);
        }

        public bool? ShowView(UserControl view, DialogOptions options)
        {
            return Show(view, options);
        }

        /// <summary>
        /// The owner is the active application window, or the main window when none is active;
        /// a window not shown yet cannot own the dialog.
        /// </summary>
        private static bool? Show(object view, DialogOptions options)
        {
            Window owner = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(t => t.IsActive) ?? Application.Current.MainWindow;

            var dialog = new DialogWindow();
            dialog.View = view;
            if (owner != null && owner.IsVisible)
            {
                dialog.Owner = owner;
            }
            dialog.Title = options.DialogTitle ?? string.Empty;
            switch (options.Buttons)
            {
                case ButtonType.Ok:
                    dialog.buttonAccept.Content = "OK";
                    dialog.buttonReject.Visibility = Visibility.Collapsed;
                    dialog.buttonCancel.Visibility = Visibility.Collapsed;
                    break;
                case ButtonType.YesNo:
                    dialog.buttonAccept.Content = "Yes";
                    dialog.buttonReject.Content = "No";
                    dialog.buttonReject.Visibility = Visibility.Visible;
                    dialog.buttonCancel.Visibility = Visibility.Collapsed;
                    break;
            }

            bool? result = dialog.ShowDialog();
            return dialog.IsCancelled ? null : result;
        }
    }
}
