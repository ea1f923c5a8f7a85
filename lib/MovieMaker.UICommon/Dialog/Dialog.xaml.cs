using System.ComponentModel;
using System.Windows;
using MovieMaker.Themes;

namespace MovieMaker.Infrastructure.Entities
{
    /// <summary>
    /// The shared dialog window: a view above Accept / Reject / Cancel buttons (by default OK and
    /// Cancel, with Reject "No" hidden). Accept closes with true unless ValidateDialog cancels,
    /// Reject closes with false, and Cancel or the close box sets IsCancelled.
    /// </summary>
    public partial class Dialog : MetroWindow
    {
        public Dialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The content shown above the buttons.
        /// </summary>
        public object View
        {
            get { return viewHost.Content; }
            set { viewHost.Content = value; }
        }

        /// <summary>
        /// True when the dialog closed without Accept or Reject.
        /// </summary>
        public bool IsCancelled { get; private set; }

        /// <summary>
        /// Set once the view's data has changed; cancelling a dirty dialog first asks
        /// CanCloseDialog.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Raised on Accept; a handler that leaves Cancel set keeps the dialog open.
        /// </summary>
        public event CancelEventHandler ValidateDialog;

        /// <summary>
        /// Raised when a dirty dialog is about to be cancelled; Cancel keeps it open.
        /// </summary>
        public event CancelEventHandler CanCloseDialog;

        private void ButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            var args = new CancelEventArgs();
            ValidateDialog?.Invoke(this, args);
            if (!args.Cancel)
            {
                DialogResult = true;
            }
        }

        private void ButtonReject_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (DialogResult == null)
            {
                if (IsDirty)
                {
                    CanCloseDialog?.Invoke(this, e);
                }
                IsCancelled = !e.Cancel;
            }
            base.OnClosing(e);
        }
    }
}
