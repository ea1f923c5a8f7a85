using System;
using System.IO;
using System.Net;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// An item whose download progress (0..100) Helper.HttpDownload reports. Download items of
    /// higher projects (material and template models) implement it.
    /// </summary>
    public interface IDownloadProgress
    {
        int DnldProgress { get; set; }
    }

    public class Helper
    {
        /// <summary>
        /// Downloads url (http, or a file address) to savePath (GET, synchronous) and returns true
        /// on success. When item is an IDownloadProgress, its DnldProgress follows the download;
        /// callers set 100 at the end. A failed download leaves no file behind.
        /// </summary>
        public bool HttpDownload(string url, string savePath, object item)
        {
            var progress = item as IDownloadProgress;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
                var request = WebRequest.Create(url);
                request.Method = "GET";
                using (var response = request.GetResponse())
                using (Stream input = response.GetResponseStream())
                using (var output = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                {
                    long total = response.ContentLength;
                    long done = 0;
                    var buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                        if (progress != null && total > 0)
                        {
                            progress.DnldProgress = (int)(done * 99 / total);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                return false;
            }
        }
    }
}
