/*
 * Shows modal WPF dialogs. DialogService picks an owner window and passes each request to a
 * DialogViewMode, which wraps the given view in a Dialog, applies the options and runs ShowDialog.
 * The options set the title, the resize mode, which of the accept, reject and cancel buttons
 * appear and with what text, and an optional minimum size. The overloads differ in how closing is
 * controlled. A validation callback can veto validation. An IDataErrorInfo view keeps the accept
 * button and an error icon in step with its errors, and answers the dialog's CanCloseDialog event
 * with a Yes/No confirmation.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Events;
using MovieMaker.Infrastructure.Interfaces;
using Application = System.Windows.Application;

namespace WelteTra.DialogViews
{
    /// <summary>
    /// Each call builds a new DialogViewMode, so no dialog state carries over between calls. The
    /// owner is the window given, else the active application window, or the main window when
    /// none is active.
    /// </summary>
    public class DialogService : IDialogService
    {
        public DialogService()
        {
        }


        public bool? ShowMessageDialog(DialogOptions options)
        {
            // The first active window in the application's window list owns the dialog, and
            // MainWindow is used when no window is active.
            Window owner = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(t => t.IsActive) ?? Application.Current.MainWindow;

            // The wait cursor is set before the dialog is built and shown.
            Mouse.SetCursor(Cursors.Wait);
            DialogViewMode dialogViewMode=new DialogViewMode();
            return dialogViewMode.ShowView(owner, new MessageView(options.DialogMessage), options);
        }

        /// <summary>
        /// A non-null owner is used as given, and only a null owner falls back to the active window
        /// and then to MainWindow.
        /// </summary>
        public bool? ShowMessageDialog(Window owner, DialogOptions options)
        {
            Window dialogOwner = owner ?? Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(t => t.IsActive) ?? Application.Current.MainWindow;

            Mouse.SetCursor(Cursors.Wait);

            DialogViewMode dialogViewMode = new DialogViewMode();
            return dialogViewMode.ShowView(dialogOwner, new MessageView(options.DialogMessage), options);
        }

        public bool? ShowView(UserControl view, DialogOptions options)
        {
            Window owner = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(t => t.IsActive) ?? Application.Current.MainWindow;

            Mouse.SetCursor(Cursors.Wait);


            DialogViewMode dialogViewMode = new DialogViewMode();
            return dialogViewMode.ShowView(owner, view, options);
        }

        /// <summary>
        /// validationAction runs when the dialog raises ValidateDialog, and a false return cancels
        /// that validation.
        /// </summary>
        public bool? ShowView(UserControl view, DialogOptions options, Func<bool> validationAction)
        {
            Window owner = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(t => t.IsActive) ?? Application.Current.MainWindow;

            Mouse.SetCursor(Cursors.Wait);
            DialogViewMode dialogViewMode = new DialogViewMode();
            return dialogViewMode.ShowView(owner, view, options, validationAction);
        }

        /// <summary>
        /// The view shows errorInfo's current errors as soon as the dialog is built. The result is
        /// ShowDialog's own value, with no mapping of a cancelled dialog to null.
        /// </summary>
        public bool? ShowView(IErrorInfoDialogView view, DialogOptions options, IDataErrorInfo errorInfo)
        {
            Window owner = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(t => t.IsActive) ?? Application.Current.MainWindow;

            Mouse.SetCursor(Cursors.Wait);
            DialogViewMode dialogViewMode = new DialogViewMode();
            return dialogViewMode.ShowView(owner, view, options, errorInfo);
        }

        /// <summary>
        /// This combines the two overloads above: validationAction can veto validation while the
        /// error display and close confirmation work as with errorInfo alone.
        /// </summary>
        public bool? ShowView(IErrorInfoDialogView view, DialogOptions options, Func<bool> validationAction,
            IDataErrorInfo errorInfo)
        {
            Window owner = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(t => t.IsActive) ?? Application.Current.MainWindow;
            Mouse.SetCursor(Cursors.Wait);
            DialogViewMode dialogViewMode = new DialogViewMode();
            return dialogViewMode.ShowView(owner, view, options, validationAction, errorInfo);
        }
    }

    public class DialogViewMode
    {
        /// <summary>
        /// Holds the dialog that is currently being built or shown. View_ErrorInfoChanged and
        /// DialogWindow_CanCloseDialog read it, so it must be assigned before either handler can
        /// fire.
        /// </summary>
        private Dialog _dialogWindow;

        public bool? ShowView(Window owner, UserControl view, DialogOptions options)
        {
            _dialogWindow = new Dialog();
            _dialogWindow.View = view;

            // With no owner given, the dialog opens with no Owner.
            if (owner != null)
            {
                _dialogWindow.Owner = owner;
            }

            if (options != null)
                SetDialogOptions(_dialogWindow, options);

            // ShowDialog blocks until the dialog closes.
            var result = _dialogWindow.ShowDialog();

            // A cancelled dialog gives null, so callers can tell a cancel apart from a false
            // result.
            return _dialogWindow.IsCancelled ? null : result;
        }

        /// <summary>
        /// Unlike the overload above, Owner is assigned even when owner is null.
        /// </summary>
        public bool? ShowView(Window owner, UserControl view, DialogOptions options, Func<bool> validationAction)
        {
            _dialogWindow = new Dialog();
            _dialogWindow.View = view;
            _dialogWindow.Owner = owner;
            // Handlers run in subscription order, so this one first resets Cancel to false and the
            // validation handler, when present, decides last. With no validationAction every
            // validation passes. A validationAction that returns false leaves Cancel true.
            _dialogWindow.ValidateDialog += (sender, e) => e.Cancel = false;
            if (validationAction != null)
                _dialogWindow.ValidateDialog += (sender, e) => e.Cancel = !validationAction();

            // Accept starts enabled, and SetDialogOptions may set it again for the chosen button
            // type.
            _dialogWindow.buttonAccept.IsEnabled = true;
            if (options != null)
                SetDialogOptions(_dialogWindow, options);

            var result = _dialogWindow.ShowDialog();
            return _dialogWindow.IsCancelled ? null : result;
        }

        public bool? ShowView(Window owner, IErrorInfoDialogView view, DialogOptions options, IDataErrorInfo errorInfo)
        {
            _dialogWindow = new Dialog();
            // The view becomes the dialog content only when it is a DependencyObject; otherwise
            // the as-cast gives null.
            _dialogWindow.View = view as DependencyObject;
            _dialogWindow.Owner = owner;
            // Subscribing before the initial raise below lets errors that already exist reach
            // View_ErrorInfoChanged.
            view.ErrorInfoChanged += View_ErrorInfoChanged;
            // errorInfo and its Error must be non-null. Only a non-empty Error is pushed, so an
            // error-free start leaves the accept button and the icon as the Dialog defines them.
            if (errorInfo.Error.Length > 0) view.RaiseErrorInfoChanged(errorInfo);


            // When the dialog raises CanCloseDialog, the Yes/No prompt in
            // DialogWindow_CanCloseDialog decides whether it closes.
            _dialogWindow.CanCloseDialog += DialogWindow_CanCloseDialog;

            if (options != null)
                SetDialogOptions(_dialogWindow, options);

            var result = _dialogWindow.ShowDialog();
            // Unsubscribing once ShowDialog returns stops the view from updating the closed dialog
            // through this instance.
            view.ErrorInfoChanged -= View_ErrorInfoChanged;
            return result;
        }

        public bool? ShowView(Window owner, IErrorInfoDialogView view, DialogOptions options,
            Func<bool> validationAction, IDataErrorInfo errorInfo)
        {
            _dialogWindow = new Dialog();
            _dialogWindow.View = view as DependencyObject;
            _dialogWindow.Owner = owner;
            // The ordering is the same as in the validation overload: Cancel is reset first, and
            // validationAction, if given, has the last word.
            _dialogWindow.ValidateDialog += (sender, e) => e.Cancel = false;
            if (validationAction != null)
                _dialogWindow.ValidateDialog += (sender, e) => e.Cancel = !validationAction();
            view.ErrorInfoChanged += View_ErrorInfoChanged;
            if (errorInfo.Error.Length > 0) view.RaiseErrorInfoChanged(errorInfo);


            _dialogWindow.CanCloseDialog += DialogWindow_CanCloseDialog;

            if (options != null)
                SetDialogOptions(_dialogWindow, options);

            var result = _dialogWindow.ShowDialog();
            view.ErrorInfoChanged -= View_ErrorInfoChanged;
            return result;
        }

        /// <summary>
        /// The Error text drives the dialog state. Empty text enables Accept and hides the icon;
        /// any other text disables Accept and shows the icon with that text as its tooltip. For
        /// example, Error "Name is required" disables Accept and shows that text on hover. IsDirty
        /// is set on every non-null update.
        /// </summary>
        private void View_ErrorInfoChanged(ErrorInfoChangedEventArgs e)
        {
            if (e.ErrorInfo == null)
                return;
            if (_dialogWindow == null)
                return;

            _dialogWindow.IsDirty = true;
            _dialogWindow.buttonAccept.IsEnabled = e.ErrorInfo.Error.Length == 0;
            _dialogWindow.imageValidation.Visibility = e.ErrorInfo.Error.Length > 0
                ? Visibility.Visible
                : Visibility.Hidden;
            _dialogWindow.imageValidation.ToolTip = e.ErrorInfo.Error;
        }

        /// <summary>
        /// Shows a nested Yes/No dialog owned by the dialog being closed, built through the same
        /// SetDialogOptions path that callers use. Its result is negated into e.Cancel, so true
        /// lets the close go ahead and false keeps the dialog open.
        /// </summary>
        private void DialogWindow_CanCloseDialog(object sender, CancelEventArgs e)
        {
            var options = new DialogOptions();
            options.AllowResize = false;
            options.DialogTitle = "确认取消";
            options.DialogMessage = "";
            options.Buttons = ButtonType.YesNo;
            Mouse.SetCursor(Cursors.Wait);
            MessageView messageView = new MessageView(options.DialogMessage);
            Dialog theDialogWindow = new Dialog();
            theDialogWindow.View = messageView;
            theDialogWindow.Owner = _dialogWindow;
            SetDialogOptions(theDialogWindow, options);
            e.Cancel = !theDialogWindow.ShowDialog().Value;
        }

        /// <summary>
        /// Called after the view and owner are set and before ShowDialog. Buttons that the chosen
        /// case does not touch keep the state the Dialog gave them, and a ButtonType not listed
        /// changes no buttons.
        /// </summary>
        private void SetDialogOptions(Dialog dialogWindow, DialogOptions options)
        {
            if (options == null)
                return;

            dialogWindow.ResizeMode = options.AllowResize ? ResizeMode.CanResize : ResizeMode.NoResize;
            dialogWindow.Title = options.DialogTitle ?? string.Empty;

            switch (options.Buttons)
            {
                case ButtonType.OK:
                    dialogWindow.buttonAccept.Content = "OK";
                    dialogWindow.buttonAccept.Margin = new Thickness(10.0);
                    dialogWindow.buttonAccept.IsEnabled = true;
                    dialogWindow.buttonReject.Visibility =
                        dialogWindow.buttonCancel.Visibility = Visibility.Collapsed;
                    break;

                // Close reuses the OK text on Accept and focuses Cancel. It leaves Cancel's
                // visibility and Accept's enabled state untouched.
                case ButtonType.Close:
                    dialogWindow.buttonAccept.Content = "OK";
                    dialogWindow.buttonCancel.Focus();

                    dialogWindow.buttonReject.Visibility = Visibility.Collapsed;
                    break;

                // Initial focus goes to the reject button rather than Accept.
                case ButtonType.YesNo:
                    dialogWindow.buttonAccept.Content = "Yes";

                    dialogWindow.buttonAccept.IsEnabled = true;
                    dialogWindow.buttonReject.Focus();
                    dialogWindow.buttonReject.Visibility = Visibility.Visible;
                    dialogWindow.buttonCancel.Visibility = Visibility.Collapsed;
                    break;

                // Cancel's visibility is not changed here, so it shows only if the Dialog shows it
                // by default.
                case ButtonType.YesNoCancel:
                    dialogWindow.buttonAccept.Content = "Yes";
                    dialogWindow.buttonReject.Content = "No";
                    dialogWindow.buttonCancel.Content = "Cancel";

                    dialogWindow.buttonAccept.IsEnabled = true;
                    dialogWindow.buttonAccept.Focus();
                    dialogWindow.buttonReject.Visibility = Visibility.Visible;
                    break;

                case ButtonType.ContinueExit:
                    dialogWindow.buttonAccept.Content = "Continue";
                    dialogWindow.buttonReject.Content = "Exit";
                    dialogWindow.buttonAccept.IsEnabled = true;
                    dialogWindow.buttonAccept.Focus();
                    dialogWindow.buttonReject.Visibility = Visibility.Visible;
                    dialogWindow.buttonCancel.Visibility = Visibility.Collapsed;
                    break;
            }

            // A size applies only when both Width and Height are non-zero. Each value becomes both
            // the size and the minimum, and SizeToContent.Height then lets the height follow the
            // content. For example, 400 by 200 gives a window at least 400 wide and at least 200
            // tall.
            if (options.DialogSize.Width != 0)
            {
                if (options.DialogSize.Height != 0)
                {
                    dialogWindow.Width = dialogWindow.MinWidth = options.DialogSize.Width;
                    dialogWindow.Height = dialogWindow.MinHeight = options.DialogSize.Height;
                    dialogWindow.SizeToContent = SizeToContent.Height;
                }
            }
        }
    }

    public partial class InfoMessageView : UserControl
    {
        /// <summary>
        /// The constructor is private, so callers must pass text. The public constructor chains to
        /// it so InitializeComponent creates TxtBlockInfo before the text is set.
        /// </summary>
        private InfoMessageView()
        {
            InitializeComponent();
        }

        public InfoMessageView(string info):this()
        {
            this.TxtBlockInfo.Text = info;
        }
    }

    public partial class MessageView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first because it creates textBlockMessage.
        /// </summary>
        public MessageView(string message)
        {
            InitializeComponent();

            textBlockMessage.Text = message;
        }
    }
}
