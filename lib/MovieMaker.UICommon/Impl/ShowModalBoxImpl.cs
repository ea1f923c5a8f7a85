using System;
using System.Threading.Tasks;
using System.Windows;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.UICommon.Infrastructure;
using MovieMaker.UICommon.ITF;

namespace MovieMaker.UICommon.Impl
{
    /// <summary>
    /// Creates no WPF object itself, so it can be built on any thread.
    /// </summary>
    public class ShowModalBoxImpl : IShowModalBox
    {
        private readonly ILog _Logger;
        private Window _MainWindow;

        public ShowModalBoxImpl(ILog logger)
        {
            _Logger = logger;
        }

        public void SetMainWindow(Window mainWindow)
        {
            _MainWindow = mainWindow;
        }

        /// <summary>
        /// ShowDialog is queued on the window's dispatcher, so the caller goes on at once. The
        /// main window becomes the owner unless the window already has one. The task gets the
        /// IModalWindow result (DialogResult for other windows), or false when showing fails.
        /// </summary>
        public Task<bool?> ShowModalBoxAsync(Window window)
        {
            var completion = new TaskCompletionSource<bool?>();
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (window.Owner == null && _MainWindow != null && _MainWindow != window)
                    {
                        window.Owner = _MainWindow;
                    }
                    bool? dialogResult = window.ShowDialog();
                    completion.SetResult(window is IModalWindow modalWindow ? modalWindow.Result : dialogResult);
                }
                catch (Exception ex)
                {
                    _Logger.Log(LogType.Error, $"show modal window [{window.GetType().Name}] fail", ex);
                    completion.TrySetResult(false);
                }
            }));
            return completion.Task;
        }
    }
}
