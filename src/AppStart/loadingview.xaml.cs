/*
 * Plays the start GIF, then reveals a progress bar driven by a storyboard. ComplatedAsync polls
 * until the GIF has finished and the bar has passed a random threshold, then forces the bar to
 * 100.
 */
using MovieMaker.Controls.GifImage;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelteTra.AppStart
{
    /// <summary>
    /// LoadingView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingView : UserControl
    {
        #region field
        GifImage gifImage;
        Storyboard updateProgressStory;
        /// <summary>
        /// Set on the UI thread by the GIF handler and read from the thread-pool loop in
        /// ComplatedAsync.
        /// </summary>
        private bool gifComplete = false;
        #endregion

        #region event
        public Action OnGifImage_Complated;

        #endregion

        public LoadingView()
        {
            InitializeComponent();
            string gifPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images\\start.gif");
            gifImage = new GifImage(gifPath);
            gifImage.Complated += GifImage_Complated;
            this.layout.Children.Insert(0, gifImage);
            this.Loaded += LoadingView_Loaded;
        }

        private void GifImage_Complated(object sender, EventArgs e)
        {
            progressBar.Visibility = Visibility.Visible;
            updateProgressStory = this.Resources["ProcessStoryboard"] as Storyboard;
            // The storyboard is begun as controllable, which lets Complated stop it later.
            updateProgressStory?.Begin(this, true);
            gifComplete = true;
            OnGifImage_Complated?.BeginInvoke(null, null);
        }

        private void LoadingView_Loaded(object sender, RoutedEventArgs e)
        {
            gifImage.StartAnimate(false);
        }

        public bool CheckComplated()
        {
            return gifComplete;
        }

        public async Task ComplatedAsync()
        {
            await Task.Run(() =>
            {
                // The threshold falls between 0 and 9. For example, with 7 the loop ends on the
                // first 100 ms tick where the GIF is done and the bar value is at least 7.
                var randomNumber = new Random().Next(0, 10);
                double progressValue = 0.0;
                while (true)
                {
                    // The bar is owned by the UI thread, so its value is read through the
                    // Dispatcher.
                    progressValue = this.Dispatcher.Invoke(() =>
                    {
                        return progressValue = this.progressBar.Value;
                    });
                    if (gifComplete && progressValue >= randomNumber)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }
                Complated();
                Thread.Sleep(30);
            });
        }

        /// <summary>
        /// The animation is stopped before the value is set, because an active animation would
        /// override the local value of 100. Both run on the UI thread, which owns the storyboard.
        /// </summary>
        private void Complated()
        {
            if (gifComplete)
            {
                this.Dispatcher.Invoke(() =>
                {
                    updateProgressStory?.Stop(this);
                    this.progressBar.Value = 100;
                });
            }
        }

        /// <summary>
        /// Unhooks both handlers before stopping and disposing the GIF; after this, gifImage is
        /// null, and this method cannot be run a second time.
        /// </summary>
        public void Dispose()
        {
            this.Loaded -= LoadingView_Loaded;
            gifImage.Complated -= GifImage_Complated;
            gifImage.StopAnimate();
            gifImage.Dispose();
            gifImage = null;
        }
    }
}
