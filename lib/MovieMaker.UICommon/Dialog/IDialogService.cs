using System.Windows.Controls;

namespace MovieMaker.UICommon.Dialog
{
    /// <summary>
    /// Modal dialogs, called on the UI thread. Each returns true for OK/Yes, false for No and
    /// null when the dialog is closed without an answer.
    /// </summary>
    public interface IDialogService
    {
        bool? ShowMessageDialog(DialogOptions options);

        bool? ShowView(UserControl view, DialogOptions options);
    }
}
