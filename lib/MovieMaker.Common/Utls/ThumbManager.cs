using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Common.Utls
{
    /// <summary>Makes scaled copies (thumbnails) of image files in a cache folder.</summary>
    public class ThumbManager
    {
        private const int MaxSide = 1920;
        private readonly ILog m_logger;
        private readonly string m_cacheDir;

        public ThumbManager()
            : this(null, PathUtils.ThumbCachePath)
        {
        }

        /// <summary>Writes into CachePath\subFolder.</summary>
        public ThumbManager(string subFolder)
            : this(null, Path.Combine(PathUtils.CachePath, subFolder))
        {
        }

        public ThumbManager(ILog logger, string cacheDir)
        {
            m_logger = logger;
            m_cacheDir = cacheDir;
        }

        /// <summary>
        /// Writes a copy of the image sourceFile in format, shrunk to at most 1920 pixels on its
        /// long side, into the cache folder and returns its path; "" when it fails.
        /// </summary>
        public string GetThumbTem(string sourceFile, ImageFormat format)
        {
            try
            {
                Directory.CreateDirectory(m_cacheDir);
                string target = Path.Combine(m_cacheDir, Guid.NewGuid().ToString("N") + "." + format.ToString().ToLowerInvariant());
                using (Image source = Image.FromFile(sourceFile))
                {
                    double scale = Math.Min(1.0, (double)MaxSide / Math.Max(source.Width, source.Height));
                    int width = Math.Max(1, (int)(source.Width * scale));
                    int height = Math.Max(1, (int)(source.Height * scale));
                    using (var thumb = new Bitmap(width, height))
                    {
                        using (Graphics g = Graphics.FromImage(thumb))
                        {
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.DrawImage(source, 0, 0, width, height);
                        }
                        thumb.Save(target, format);
                    }
                }
                return target;
            }
            catch (Exception ex)
            {
                m_logger?.Log(LogType.Error, "make thumbnail fail: " + sourceFile, ex);
                return string.Empty;
            }
        }
    }
}
