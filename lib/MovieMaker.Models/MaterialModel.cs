using System.Collections.Generic;
using MovieMaker.Models.Model.ResourceUpdateModels;

namespace MovieMaker.Models
{
    /// <summary>
    /// One material of the panels (media file, effect, transition, text, template element): the
    /// drag payload and the RawModel of a timeline clip.
    /// </summary>
    public class MaterialModel
    {
        public string ID { get; set; }

        public string DisplayName { get; set; }

        /// <summary>Name of the category the material is listed under (see MediaType).</summary>
        public string Category { get; set; }

        public MaterialType _Type { get; set; }

        /// <summary>The downloadable element the material comes from; null for local files.</summary>
        public ClientElementFile ElementModel { get; set; }

        /// <summary>True when the material's files are on this machine.</summary>
        public bool IsDownload { get; set; }

        public string PreviewPath { get; set; }

        public string ThumImagePath { get; set; }

        public string TextVideoPath { get; set; }

        public string EffectName { get; set; }

        /// <summary>Engine properties of an effect, filter or transition.</summary>
        public Dictionary<string, string> EffectJson { get; set; }

        /// <summary>Length in frames.</summary>
        public int FpsLength { get; set; }

        public string SourceFileAddress { get; set; }

        public string FileName { get; set; }

        public string FileFormat { get; set; }

        public long FileSize { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>Play length as "hh:mm:ss".</summary>
        public string Duration { get; set; }

        public int SortIndex { get; set; }
    }
}
