/*
 * Runs a background auto-save loop for the open project and removes the auto-saved copy when the
 * project is cleared. A lazily created shared instance resolves its logger, project manager and
 * IPC container from the application's services. Start creates a cancellation source and launches
 * the loop, which calls ApiClient.AutoSaveProject every ten seconds until it is cancelled or a
 * save throws. Stop cancels, then drops both the source and the task, so a later Start begins a
 * fresh loop. Clear stops the loop before deleting the auto-save.
 */
using MovieMaker.Infrastructure.Interfaces;
using System;
using System.Threading.Tasks;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.MVVM;
using System.Windows;
using MovieMaker.Communication;
using MovieMaker.Communication.ITF;
using MovieMaker.DependencyInjection;

namespace WelteTra.Utils
{
    public class ProjectProcess
    {
        private static ProjectProcess instance;
        private static object lockObj = new object();
        public static ProjectProcess Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test keeps two threads that both saw null from creating two
                // instances.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new ProjectProcess();
                        }
                    }
                }
                return instance;
            }
        }
        private Task task;
        private System.Threading.CancellationTokenSource tokenSource;
        private ILog m_logger;
        private IProjectManager m_projectManager;
        private IPCContainer m_ipcContainer;

        public ProjectProcess()
        {
            // The services are resolved from Application.Current, so the instance can only be
            // created once the application object exists.
            m_logger = Application.Current.GetService<ILog>();
            m_projectManager = Application.Current.GetService<IProjectManager>();
            m_ipcContainer = Application.Current.GetService<IPCContainer>();
        }

        public void Start()
        {
            // With both checks, a second Start while running finds both fields set and starts
            // nothing.
            if (tokenSource == null)
            {
                tokenSource = new System.Threading.CancellationTokenSource();
            }
            if (task == null)
            {
                task = Task.Factory.StartNew(() => RunThread(), tokenSource.Token);
            }
        }

        /// <summary>
        /// Async void, so the started task completes at the first await and Stop cannot wait for
        /// the loop itself. The loop keeps the token source it started with, so a Stop on another
        /// thread ends it through the cancellation.
        /// </summary>
        private async void RunThread()
        {
            var source = tokenSource;
            while (source != null && !source.IsCancellationRequested)
            {
                var cancelToken = source.Token;
                try
                {
                    // Cancelling during the wait ends the delay with an exception, which is
                    // swallowed here; the token check just below then leaves the loop instead of
                    // saving.
                    await Task.Delay(10000, cancelToken);
                }
                catch (Exception)
                {

                }
                if (cancelToken.IsCancellationRequested)
                    break;
                try
                {
                    // Because of the ten-second delay, the first save comes about 10 s after
                    // Start, then roughly every 10 s plus the time each save takes.
                    ApiClient.AutoSaveProject();
                }
                catch(Exception ex)
                {
                    m_logger.Log(LogType.Error, ex.StackTrace, ex);
                    // A failing auto-save is logged and ends the loop; since the task field stays
                    // set, Start alone will not restart it until Stop has cleared it.
                    break;
                }
            }
        }

        public void Stop()
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
                // The loop holds its own reference to the source and ends on the cancellation.
                tokenSource = null;
            }
            if (task != null)
            {
                try
                {
                    // Disposing a task that has not completed throws; that is logged, and the
                    // field is cleared in finally either way.
                    task.Dispose();
                }
                catch(Exception e)
                {
                    m_logger.Log(LogType.Error, e.StackTrace, e);
                }
                finally
                {
                    task = null;
                }
            }
        }

        public void Clear()
        {
            // Stopping first means the loop starts no further save while the saved copy is being
            // deleted.
            Stop(); 
            try
            {
                // The auto-save named "Project" is deleted only while the media server is
                // reachable through the IPC container; otherwise only an info entry is logged.
                if (m_ipcContainer.ExistServer(EPort.Media))
                {
                    m_projectManager.DeleteAutoSaveProject("Project");
                }
                else
                {
                    m_logger.Log(LogType.Info, "9090 server crash.", null);
                }
            }
            catch(Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }
    }
}
