// Stand-in for the telemetry / usage-statistics / crash-report upload server. Nothing is sent:
// what would be uploaded is kept under PathUtils.CachePath\Outbox.
using System;
using System.IO;
using MovieMaker.Common.Utls;

namespace MovieMaker.Bll.Services
{
    public static class UploadServer
    {
        private static readonly object _Lock = new object();

        /// <summary>Where the stand-in keeps what it "sent".</summary>
        private static string Outbox
        {
            get { return Directory.CreateDirectory(Path.Combine(PathUtils.CachePath, "Outbox")).FullName; }
        }

        /// <summary>Crash packages waiting for UploadCrashFiles (written by DMPService.Compress).</summary>
        internal static string CrashFolder
        {
            get { return Directory.CreateDirectory(Path.Combine(PathUtils.CachePath, "Crash")).FullName; }
        }

        /// <summary>Sends one record on a channel ("usage", "analytics", "device"): appended to Outbox\&lt;channel&gt;.log.</summary>
        public static void Record(string channel, string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + message + Environment.NewLine;
            lock (_Lock)
            {
                File.AppendAllText(Path.Combine(Outbox, channel + ".log"), line);
            }
        }

        /// <summary>Sends a file on a channel: copied into Outbox\&lt;channel&gt;\.</summary>
        public static void UploadFile(string channel, string file)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Outbox, channel)).FullName;
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        }

        /// <summary>IUserOperateData.UploadCrashFile: sends every waiting crash package, then drops it.</summary>
        public static void UploadCrashFiles()
        {
            foreach (var package in Directory.GetFiles(CrashFolder, "*.zip"))
            {
                UploadFile("crash", package);
                File.Delete(package);
            }
        }
    }
}
