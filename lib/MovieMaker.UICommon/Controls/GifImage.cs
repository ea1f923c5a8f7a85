using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MovieMaker.Controls.GifImage
{
    /// <summary>
    /// Plays an animated GIF: the frames are decoded and composed once, then shown one after
    /// another on a DispatcherTimer of the thread that built the control.
    /// </summary>
    public class GifImage : Image, IDisposable
    {
        // GIF delays are in hundredths of a second; 0 or 1 is played as 100 ms, as browsers do.
        private static readonly TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(100);

        private List<BitmapSource> _Frames = new List<BitmapSource>();
        private List<TimeSpan> _Delays = new List<TimeSpan>();
        private DispatcherTimer _Timer;
        private int _FrameIndex;
        private bool _Repeat;

        /// <summary>
        /// Raised on the UI thread when a run started with StartAnimate(false) has shown its last
        /// frame.
        /// </summary>
        public event EventHandler Complated;

        public GifImage(string gifFilePath)
        {
            using (var stream = new FileStream(gifFilePath, FileMode.Open, FileAccess.Read))
            {
                var decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                ComposeFrames(decoder);
            }
            Source = _Frames[0];
            _Timer = new DispatcherTimer();
            _Timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Plays from the first frame; with repeat false it stops on the last frame and raises
        /// Complated.
        /// </summary>
        public void StartAnimate(bool repeat)
        {
            _Repeat = repeat;
            ShowFrame(0);
            _Timer.Start();
        }

        public void StopAnimate()
        {
            _Timer.Stop();
        }

        public void Dispose()
        {
            _Timer.Stop();
            _Timer.Tick -= Timer_Tick;
            Source = null;
            _Frames.Clear();
            _Delays.Clear();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            int next = _FrameIndex + 1;
            if (next >= _Frames.Count)
            {
                if (!_Repeat)
                {
                    _Timer.Stop();
                    Complated?.Invoke(this, EventArgs.Empty);
                    return;
                }
                next = 0;
            }
            ShowFrame(next);
        }

        private void ShowFrame(int index)
        {
            _FrameIndex = index;
            Source = _Frames[index];
            _Timer.Interval = _Delays[index];
        }

        /// <summary>
        /// A GIF frame may cover only part of the picture and says what happens to its area
        /// afterwards (disposal 2: cleared to the background, 3: restored to what was before it,
        /// otherwise kept), so each frame is drawn over the picture the frames before it left.
        /// </summary>
        private void ComposeFrames(GifBitmapDecoder decoder)
        {
            BitmapFrame first = decoder.Frames[0];
            int width = GetNumber(decoder.Metadata as BitmapMetadata, "/logscrdesc/Width", first.PixelWidth);
            int height = GetNumber(decoder.Metadata as BitmapMetadata, "/logscrdesc/Height", first.PixelHeight);
            var fullArea = new Rect(0, 0, width, height);
            BitmapSource background = null;

            foreach (BitmapFrame frame in decoder.Frames)
            {
                var metadata = frame.Metadata as BitmapMetadata;
                var frameArea = new Rect(
                    GetNumber(metadata, "/imgdesc/Left", 0),
                    GetNumber(metadata, "/imgdesc/Top", 0),
                    GetNumber(metadata, "/imgdesc/Width", frame.PixelWidth),
                    GetNumber(metadata, "/imgdesc/Height", frame.PixelHeight));
                int disposal = GetNumber(metadata, "/grctlext/Disposal", 0);
                int delay = GetNumber(metadata, "/grctlext/Delay", 0);

                BitmapSource composed = Render(width, height, dc =>
                {
                    if (background != null)
                    {
                        dc.DrawImage(background, fullArea);
                    }
                    dc.DrawImage(frame, frameArea);
                });
                _Frames.Add(composed);
                _Delays.Add(delay > 1 ? TimeSpan.FromMilliseconds(delay * 10) : DefaultDelay);

                if (disposal == 2)
                {
                    var keptArea = new CombinedGeometry(GeometryCombineMode.Exclude,
                        new RectangleGeometry(fullArea), new RectangleGeometry(frameArea));
                    background = Render(width, height, dc =>
                    {
                        dc.PushClip(keptArea);
                        dc.DrawImage(composed, fullArea);
                        dc.Pop();
                    });
                }
                else if (disposal != 3)
                {
                    background = composed;
                }
            }
        }

        private static BitmapSource Render(int width, int height, Action<DrawingContext> draw)
        {
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                draw(dc);
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        private static int GetNumber(BitmapMetadata metadata, string query, int fallback)
        {
            if (metadata == null || !metadata.ContainsQuery(query))
            {
                return fallback;
            }
            return Convert.ToInt32(metadata.GetQuery(query));
        }
    }
}
