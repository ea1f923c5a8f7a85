// Stand-in for the feedback upload (FTP server + feedback web page). The attachment package is kept
// locally by UploadServer instead of going to the FTP server; the feedback page then opens with its id.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using MovieMaker.Bll.Services;

namespace MovieMaker.Feedback
{
    public class FeedbackManage
    {
        private readonly string _FeedbackUrl;

        public FeedbackManage(string feedbackUrl)
        {
            _FeedbackUrl = feedbackUrl;
        }

        /// <summary>Prefix of the attachment id ("mm").</summary>
        public string SoftwareSign { get; set; }

        public string FtpUrl { get; set; }

        public string FtpUser { get; set; }

        public string FtpPwd { get; set; }

        /// <summary>
        /// Zips the attachment folders into cachePath, "uploads" the package and opens the feedback
        /// page with its id. Throws when a folder cannot be read.
        /// </summary>
        public void Feedback(string cachePath, string[] attachmentDirs)
        {
            string id = SoftwareSign + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            string package = Path.Combine(cachePath, id + ".zip");
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                foreach (var dir in attachmentDirs)
                {
                    string root = Path.GetFileName(dir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    {
                        using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        using (var entry = zip.CreateEntry(Path.Combine(root, file.Substring(dir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))).Open())
                        {
                            source.CopyTo(entry);
                        }
                    }
                }
            }
            UploadServer.UploadFile("feedback", package);
            File.Delete(package);
            UploadServer.Record("feedback", FtpUrl + id + ".zip");
            Process.Start(_FeedbackUrl + (_FeedbackUrl.Contains("?") ? "&" : "?") + "attachid=" + id);
        }
    }
}
