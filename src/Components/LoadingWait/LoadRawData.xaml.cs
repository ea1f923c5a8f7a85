using System.ComponentModel;
using System.Windows;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;

namespace WelteTra.Components.LoadingWait
{
    /// <summary>
    /// Modal progress window around a BackgroundWorker. The work given to DoWork starts when the
    /// window is shown; it reports ReportProgress(index, fileName) for the file at index (of
    /// SetMaxnum files) and should stop when CancellationPending is set. Cancel (or closing the
    /// window) asks the work to stop; the window closes itself when the work has ended, with
    /// DialogResult true only when it ran to its end without an error.
    /// </summary>
    public partial class LoadRawData : Window
    {
        private readonly BackgroundWorker worker = new BackgroundWorker
        {
            WorkerReportsProgress = true,
            WorkerSupportsCancellation = true
        };
        private bool completed;

        public LoadRawData()
        {
            InitializeComponent();
            worker.ProgressChanged += Worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        public void SetMaxnum(int max)
        {
            progressBar.Maximum = max;
        }

        public void DoWork(DoWorkEventHandler work)
        {
            worker.DoWork += work;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!worker.IsBusy && !completed)
            {
                worker.RunWorkerAsync();
            }
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage + 1;
            if (e.UserState is string file)
            {
                txtFile.Text = file;
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            completed = true;
            if (e.Error != null)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, e.Error.Message, e.Error);
            }
            DialogResult = e.Error == null && !e.Cancelled && !worker.CancellationPending;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RequestCancel();
        }

        /// <summary>
        /// While the work runs, closing only asks it to stop; the window closes when it has.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (worker.IsBusy && !completed)
            {
                e.Cancel = true;
                RequestCancel();
            }
        }

        private void RequestCancel()
        {
            worker.CancelAsync();
            btnCancel.IsEnabled = false;
            txtFile.Text = "Cancelling...";
        }
    }
}
