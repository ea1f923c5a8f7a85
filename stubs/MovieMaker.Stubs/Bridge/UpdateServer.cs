// Stand-in for the update server. It reads a local folder (app setting UpdateFolder, default
// <install dir>\Update) holding version.txt (line 1: the latest version; further lines: upgrade notes)
// and the installer (*.exe). Versions are compared for real; the "download" copies the installer into
// PathUtils.DownLoadPath with progress. Nothing goes over the network.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MovieMaker.Common.Utls;

namespace MovieMaker.Bridge.SingleFlow.Update
{
    public static class UpdateServer
    {
        private const int ChunkSize = 64 * 1024;

        private static readonly object _Lock = new object();
        private static UpdateRequestEntity _Callbacks;
        private static CancellationTokenSource _Download;
        private static string _LatestVersion;
        private static string _Installer;

        private static string Folder
        {
            get { return ConfigurationManager.AppSettings["UpdateFolder"] ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update"); }
        }

        /// <summary>
        /// Update.CheckUpdate: compares the published version with the running one. A folder
        /// without version.txt publishes nothing (no update); an unreadable version throws.
        /// </summary>
        public static UpdateResponseEntity CheckUpdate(Version localVersion)
        {
            string versionFile = Path.Combine(Folder, "version.txt");
            if (!File.Exists(versionFile))
            {
                return Answer(localVersion, null, new List<string>());
            }
            string[] lines = File.ReadAllLines(versionFile);
            Version latest = Version.Parse(lines.FirstOrDefault() ?? "");
            var notes = lines.Skip(1).Where(l => l.Trim().Length > 0).ToList();
            return Answer(localVersion, latest, notes);
        }

        private static UpdateResponseEntity Answer(Version localVersion, Version latest, List<string> notes)
        {
            bool newer = latest != null && latest > localVersion;
            lock (_Lock)
            {
                _LatestVersion = newer ? latest.ToString() : null;
                _Installer = newer ? Directory.GetFiles(Folder, "*.exe").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).FirstOrDefault() : null;
            }
            return new UpdateResponseEntity
            {
                CheckUpdate = newer,
                UpgradeInfos = notes,
                UpdateVersionDisPlayStr = newer ? $"Version {latest}" : $"Version {localVersion}",
                UpdateDescription = newer ? $"Version {latest} is available (you have {localVersion})." : "You have the latest version.",
                UpdateInfo = new UpdateVersionInfo { LatestVersion = (latest ?? localVersion).ToString() }
            };
        }

        /// <summary>AppStart.CheckOnlineResult: the newer version the last check found, else null.</summary>
        public static string CheckOnlineResult()
        {
            lock (_Lock)
            {
                return _LatestVersion;
            }
        }

        public static void Register(UpdateRequestEntity callbacks)
        {
            lock (_Lock)
            {
                _Callbacks = callbacks;
            }
        }

        public static void Unregister()
        {
            lock (_Lock)
            {
                _Callbacks = null;
            }
        }

        /// <summary>
        /// Update.StartDownload: copies the installer found by the last check, reporting progress
        /// and then the installer's path. Throws at once when there is nothing to download.
        /// </summary>
        public static void StartDownload()
        {
            string installer;
            CancellationTokenSource download = new CancellationTokenSource();
            lock (_Lock)
            {
                installer = _Installer;
                if (installer == null || !File.Exists(installer))
                {
                    throw new FileNotFoundException("No update installer to download.", installer);
                }
                _Download?.Cancel();
                _Download = download;
            }
            Task.Run(() => Download(installer, download.Token));
        }

        private static void Download(string installer, CancellationToken token)
        {
            string target = Path.Combine(PathUtils.DownLoadPath, Path.GetFileName(installer));
            string part = target + ".part";
            try
            {
                using (var source = File.OpenRead(installer))
                using (var copy = File.Create(part))
                {
                    var buffer = new byte[ChunkSize];
                    int read;
                    int percent = -1;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        token.ThrowIfCancellationRequested();
                        copy.Write(buffer, 0, read);
                        int now = source.Length == 0 ? 100 : (int)(copy.Length * 100 / source.Length);
                        if (now != percent)
                        {
                            percent = now;
                            Callbacks()?.UpdateProgressAction?.Invoke(percent);
                        }
                    }
                }
                File.Delete(target);
                File.Move(part, target);
                Callbacks()?.DownloadCompleteAction?.Invoke(target, EventArgs.Empty);
            }
            catch (OperationCanceledException)
            {
                File.Delete(part);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                File.Delete(part);
                Callbacks()?.DownloadErrorAction?.Invoke(e);
            }
        }

        /// <summary>Update.CancelDownload: stops a running download; nothing happens when none runs.</summary>
        public static void CancelDownload()
        {
            lock (_Lock)
            {
                _Download?.Cancel();
                _Download = null;
            }
        }

        /// <summary>Update.ClearUp: forgets the last check; an unfinished download is cancelled and deletes its partial file.</summary>
        public static void ClearUp()
        {
            CancelDownload();
            lock (_Lock)
            {
                _LatestVersion = null;
                _Installer = null;
            }
        }

        private static UpdateRequestEntity Callbacks()
        {
            lock (_Lock)
            {
                return _Callbacks;
            }
        }
    }
}
