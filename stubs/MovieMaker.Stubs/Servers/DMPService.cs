// Stand-in for the crash-report and device-telemetry client: it packs crash logs and reports the
// machine's details, both kept locally by UploadServer (nothing is sent).
using System;
using System.IO;
using System.IO.Compression;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Bll.Services
{
    public class DMPService
    {
        private readonly ILog _Log;
        private readonly IUserOperateData _Oper;

        public DMPService(ILog log, IUserOperateData oper)
        {
            _Log = log;
            _Oper = oper;
        }

        /// <summary>
        /// Packs the log folder (with the dump just written there) into a crash package for
        /// IUserOperateData.UploadCrashFile. Runs while the process dies, so it never throws; files
        /// the logger still writes are read shared.
        /// </summary>
        public void Compress(string logDir)
        {
            try
            {
                string package = Path.Combine(UploadServer.CrashFolder, "crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
                using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
                {
                    foreach (var file in Directory.GetFiles(logDir, "*", SearchOption.AllDirectories))
                    {
                        using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        using (var entry = zip.CreateEntry(file.Substring(logDir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)).Open())
                        {
                            source.CopyTo(entry);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _Log?.Log(LogType.Warn, "crash package failed", e);
            }
        }

        /// <summary>Reports this machine's details once, through the usage statistics.</summary>
        public void RecordDeviceInfoSyn()
        {
            string info = $"OS:{Environment.OSVersion};64bit:{Environment.Is64BitOperatingSystem};CPUs:{Environment.ProcessorCount};CLR:{Environment.Version}";
            _Oper.GeneralOperate("DeviceInfo", info, false);
        }
    }
}
