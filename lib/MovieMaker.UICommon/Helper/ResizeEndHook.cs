using System;
using System.Windows;
using System.Windows.Interop;

namespace MovieMaker.UICommon.Helper
{
    /// <summary>
    /// Reports the end of a user resize of a window (not of a plain move).
    /// </summary>
    public static class ResizeEndHook
    {
        private const int WM_SIZING = 0x0214;
        private const int WM_EXITSIZEMOVE = 0x0232;

        /// <summary>
        /// The window's handle must exist, e.g. from Loaded on.
        /// </summary>
        public static void AddHook(Window window, Action onResizeEnd)
        {
            bool sizing = false;
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
            source.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                if (msg == WM_SIZING)
                {
                    sizing = true;
                }
                else if (msg == WM_EXITSIZEMOVE && sizing)
                {
                    sizing = false;
                    onResizeEnd();
                }
                return IntPtr.Zero;
            });
        }
    }
}
