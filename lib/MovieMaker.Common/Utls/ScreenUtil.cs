using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;

namespace MovieMaker.Common.Utls
{
    public static class ScreenUtil
    {
        /// <summary>
        /// Size, in WPF units, of the screen that shows window (the primary screen when window is
        /// null): its working area (without the taskbar) when workingArea is true, else its bounds.
        /// </summary>
        public static System.Drawing.Size GetCurrentScreenSize(Window window, bool workingArea)
        {
            Screen screen = window == null
                ? Screen.PrimaryScreen
                : Screen.FromHandle(new WindowInteropHelper(window).Handle);
            System.Drawing.Rectangle area = workingArea ? screen.WorkingArea : screen.Bounds;

            double scaleX = 1.0;
            double scaleY = 1.0;
            PresentationSource source = window == null ? null : PresentationSource.FromVisual(window);
            if (source?.CompositionTarget != null)
            {
                Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
                scaleX = fromDevice.M11;
                scaleY = fromDevice.M22;
            }
            return new System.Drawing.Size((int)Math.Round(area.Width * scaleX), (int)Math.Round(area.Height * scaleY));
        }

        /// <summary>The largest screen resolution, in pixels, over all monitors.</summary>
        public static System.Drawing.Size GetScreenMaxBound()
        {
            return Screen.AllScreens
                .Select(s => s.Bounds.Size)
                .OrderByDescending(s => s.Width * s.Height)
                .First();
        }
    }
}
