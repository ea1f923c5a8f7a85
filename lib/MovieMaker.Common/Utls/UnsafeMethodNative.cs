using System;
using System.Runtime.InteropServices;

namespace MovieMaker.Common.Utls
{
    public static class UnsafeMethodNative
    {
        /// <summary>
        /// Both bools are marshalled as the 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool enable);
    }
}
