using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using MovieMaker.Common.Utls;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// The media files the editor takes: the file dialogs, and a MaterialModel for an imported
    /// file. Extensions are compared without regard to case.
    /// </summary>
    public class FileOpration : IFileOpration
    {
        /// <summary>The frame rate of the engine's project profiles.</summary>
        private const int FramesPerSecond = 25;

        public static HashSet<string> VideoTypeList { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".mp4", ".m4v", ".mov", ".avi", ".wmv", ".mkv", ".webm", ".mpg", ".mpeg", ".3gp"
        };

        public static HashSet<string> ImageTypeList { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff"
        };

        public static HashSet<string> AudioTypeList { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".mp3", ".wav", ".wma", ".aac", ".m4a", ".flac", ".ogg"
        };

        HashSet<string> IFileOpration.VideoTypeList
        {
            get { return VideoTypeList; }
        }

        HashSet<string> IFileOpration.ImageTypeList
        {
            get { return ImageTypeList; }
        }

        HashSet<string> IFileOpration.AudioTypeList
        {
            get { return AudioTypeList; }
        }

        string IFileOpration.SaveFileByCommDialog(string initialDirectory, string filter, string title, string defaultName, string defaultExt)
        {
            return SaveFileByCommDialog(initialDirectory, filter, title, defaultName, defaultExt);
        }

        public List<string> GetFilesByCommDialog(string filter, bool multiSelect = true)
        {
            return OpenFiles(filter, multiSelect);
        }

        /// <summary>Video, picture and music files; null when the dialog is cancelled.</summary>
        public static List<string> GetFiles(bool multiSelect)
        {
            return OpenFiles(BuildFilter("Media Files", VideoTypeList.Concat(ImageTypeList).Concat(AudioTypeList)), multiSelect);
        }

        /// <summary>Video and picture files other than GIFs; null when the dialog is cancelled.</summary>
        public static List<string> GetFilesWithoutAudioAndGif(bool multiSelect)
        {
            return OpenFiles(BuildFilter("Video and Picture Files", VideoTypeList.Concat(ImageTypeList.Where(e => e != ".gif"))), multiSelect);
        }

        /// <summary>The chosen file, or null when the dialog is cancelled.</summary>
        public static string SaveFileByCommDialog(string initialDirectory, string filter, string title, string defaultName, string defaultExt)
        {
            var dialog = new SaveFileDialog
            {
                InitialDirectory = initialDirectory ?? string.Empty,
                Filter = filter,
                Title = title ?? string.Empty,
                FileName = defaultName ?? string.Empty,
                DefaultExt = defaultExt ?? string.Empty,
                AddExtension = !string.IsNullOrEmpty(defaultExt)
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// A material for the file (on this machine, so downloaded): its kind, size and format; for
        /// pictures also the size in pixels and a thumbnail. Null when the file is missing, cannot be
        /// read, or is of a kind the editor does not take.
        /// </summary>
        public static MaterialModel GetModelByFileImport(string path, ThumbManager thumbManager, int index)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            string ext = Path.GetExtension(path);
            var model = new MaterialModel
            {
                ID = Guid.NewGuid().ToString("N"),
                SourceFileAddress = path,
                PreviewPath = path,
                FileName = Path.GetFileName(path),
                DisplayName = Path.GetFileNameWithoutExtension(path),
                FileFormat = ext.TrimStart('.').ToUpperInvariant(),
                FileSize = new FileInfo(path).Length,
                SortIndex = index,
                IsDownload = true
            };
            if (ImageTypeList.Contains(ext))
            {
                Size size;
                try
                {
                    using (var image = Image.FromFile(path))
                    {
                        size = image.Size;
                    }
                }
                catch (OutOfMemoryException)
                {
                    // GDI+ reports a file it cannot decode this way.
                    return null;
                }
                model.Category = MediaType.Pictures;
                model._Type = MaterialType.Image;
                model.Width = size.Width;
                model.Height = size.Height;
                model.FpsLength = 1;
                string thumb = thumbManager.GetThumbTem(path, ImageFormat.Png);
                model.ThumImagePath = string.IsNullOrEmpty(thumb) ? path : thumb;
            }
            else if (VideoTypeList.Contains(ext) || AudioTypeList.Contains(ext))
            {
                bool video = VideoTypeList.Contains(ext);
                model.Category = video ? MediaType.Videos : MediaType.Music;
                model._Type = MaterialType.Video;
                VideoStreamInfo stream = ReadStream(path);
                if (stream == null)
                {
                    // A container that cannot be read is no media the editor can take.
                    return null;
                }
                model.Width = stream.Width;
                model.Height = stream.Height;
                model.FpsLength = stream.Length;
            }
            else
            {
                return null;
            }
            return model;
        }

        /// <summary>
        /// Stream information of a media file: a picture is one frame; the length of a video or
        /// music file is counted in frames at the engine's frame rate. Null for a missing file or
        /// one of a kind the editor does not take.
        /// </summary>
        public static MediaInfo GetVideoProperties(string path, string format, int index)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            string ext = Path.GetExtension(path);
            if (ImageTypeList.Contains(ext))
            {
                using (var image = Image.FromFile(path))
                {
                    return new MediaInfo { Video = new VideoStreamInfo { Length = 1, Width = image.Width, Height = image.Height } };
                }
            }
            VideoStreamInfo stream = VideoTypeList.Contains(ext) || AudioTypeList.Contains(ext) ? ReadStream(path) : null;
            return stream == null ? null : new MediaInfo { Video = stream };
        }

        /// <summary>
        /// Duration and picture size from the file's container headers (QuickTime and 3GP files
        /// by the MPEG-4 reader of their container family); null when the container cannot be read.
        /// </summary>
        private static VideoStreamInfo ReadStream(string path)
        {
            try
            {
                bool mpeg4 = new[] { ".mov", ".3gp" }.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
                using (var file = TagLib.File.Create(path, mpeg4 ? "video/mp4" : null, TagLib.ReadStyle.Average))
                {
                    return new VideoStreamInfo
                    {
                        Length = (int)Math.Round(file.Properties.Duration.TotalSeconds * FramesPerSecond),
                        Width = file.Properties.VideoWidth,
                        Height = file.Properties.VideoHeight
                    };
                }
            }
            catch (Exception ex) when (ex is TagLib.UnsupportedFormatException || ex is TagLib.CorruptFileException)
            {
                return null;
            }
        }

        public class MediaInfo
        {
            public VideoStreamInfo Video { get; set; }
        }

        public class VideoStreamInfo
        {
            /// <summary>Number of frames.</summary>
            public int Length { get; set; }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        private static string BuildFilter(string name, IEnumerable<string> extensions)
        {
            string patterns = string.Join(";", extensions.Select(e => "*" + e));
            return $"{name}({patterns})|{patterns}";
        }

        private static List<string> OpenFiles(string filter, bool multiSelect)
        {
            var dialog = new OpenFileDialog { Filter = filter, Multiselect = multiSelect };
            return dialog.ShowDialog() == true ? dialog.FileNames.ToList() : null;
        }
    }
}
