using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MovieMaker.Infrastructure.Interfaces;

namespace MovieMaker.Infrastructure.Entities
{
    /// <summary>
    /// Modal dialogs owned by the active window. Accept gives true, Reject false, Cancel null.
    /// </summary>
    public interface IDialogService
    {
        bool? ShowMessageDialog(DialogOptions options);

        bool? ShowMessageDialog(Window owner, DialogOptions options);

        bool? ShowView(UserControl view, DialogOptions options);

        bool? ShowView(UserControl view, DialogOptions options, Func<bool> validationAction);

        bool? ShowView(IErrorInfoDialogView view, DialogOptions options, IDataErrorInfo errorInfo);

        bool? ShowView(IErrorInfoDialogView view, DialogOptions options, Func<bool> validationAction, IDataErrorInfo errorInfo);
    }
}
