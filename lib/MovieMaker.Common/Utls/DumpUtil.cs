using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace MovieMaker.Common.Utls
{
    public static class DumpUtil
    {
        private const int MiniDumpWithDataSegs = 0x1;
        private const int MiniDumpWithHandleData = 0x4;
        private const int MiniDumpWithThreadInfo = 0x1000;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, SafeHandle hFile, int dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Writes a minidump of this process into the log folder, where the crash package picks it
        /// up. Throws when the dump cannot be written.
        /// </summary>
        public static void RecordDump()
        {
            // The name has one-second resolution, and FileMode.Create overwrites. Two dumps in the
            // same second therefore keep only the last.
            string file = Path.Combine(PathUtils.LogPath, string.Format("crash_{0:yyyyMMdd_HHmmss}.dmp", DateTime.Now));
            using (Process process = Process.GetCurrentProcess())
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                // The error code below is only meaningful because the import sets SetLastError.
                // The failed dump file is left on disk before the throw.
                if (!MiniDumpWriteDump(process.Handle, process.Id, stream.SafeFileHandle,
                    MiniDumpWithDataSegs | MiniDumpWithHandleData | MiniDumpWithThreadInfo,
                    IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
                {
                    throw new IOException("MiniDumpWriteDump failed: " + Marshal.GetLastWin32Error());
                }
            }
        }
    }
}
