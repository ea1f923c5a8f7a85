using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MovieMaker.Models.Model.RatioModel;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// The aspect ratios a project can have, each with the engine profile its timeline is created
    /// with. The first entry is the default.
    /// </summary>
    internal static class AspectRatioService
    {
        internal class RatioEntry
        {
            public string Name;
            public int Width;
            public int Height;
            public string Profile;
        }

        internal static readonly IReadOnlyList<RatioEntry> Ratios = new List<RatioEntry>
        {
            new RatioEntry { Name = "16:9", Width = 1920, Height = 1080, Profile = "atsc_1080p_25" },
            new RatioEntry { Name = "4:3", Width = 1440, Height = 1080, Profile = "hdv_1080_25p_4_3" },
            new RatioEntry { Name = "1:1", Width = 1080, Height = 1080, Profile = "square_1080p_25" },
            new RatioEntry { Name = "9:16", Width = 1080, Height = 1920, Profile = "vertical_hd_25" },
            new RatioEntry { Name = "21:9", Width = 2560, Height = 1080, Profile = "cinema_1080p_25" },
        };

        /// <summary>
        /// One model per ratio, handed out by both calls: the start screen's picker shows the
        /// default ratio as selected only when it is the very object of its list.
        /// </summary>
        private static readonly List<AspectRatioModel> Models = Ratios.Select(ToModel).ToList();

        public static List<AspectRatioModel> GetAspectRatioModelList()
        {
            return Models.ToList();
        }

        /// <summary>
        /// The ratio whose width/height matches the size; Size.Empty gives the default ratio, a
        /// size no ratio matches gives null.
        /// </summary>
        public static AspectRatioModel GetAspectRatioModel(Size size)
        {
            var entry = size.IsEmpty ? Ratios[0] : Match(size);
            return entry == null ? null : Models.First(m => m.Name == entry.Name);
        }

        internal static RatioEntry Match(Size size)
        {
            if (size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }
            double ratio = size.Width / size.Height;
            return Ratios.FirstOrDefault(r => Math.Abs((double)r.Width / r.Height - ratio) < 0.01);
        }

        internal static RatioEntry Find(string name)
        {
            return Ratios.FirstOrDefault(r => r.Name == name) ?? Ratios[0];
        }

        private static AspectRatioModel ToModel(RatioEntry entry)
        {
            return new AspectRatioModel { Name = entry.Name, Width = entry.Width, Height = entry.Height };
        }
    }
}
