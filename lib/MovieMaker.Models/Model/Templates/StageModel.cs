using System.Collections.Generic;

namespace MovieMaker.Models.Model.Templates
{
    /// <summary>
    /// A stage (scene) of a template and its slots.
    /// </summary>
    public class StageModel
    {
        public string Name { get; set; }

        public List<ClipNode> Clips { get; set; } = new List<ClipNode>();
    }

    /// <summary>
    /// A slot of a template: where user media can go (CanReplace), the filler it shows when
    /// empty (NullFile), its length ("mm:ss") and, for 3D templates, its html page, text
    /// background images and texts.
    /// </summary>
    public class ClipNode
    {
        public string ID { get; set; }

        public int Index { get; set; }

        public bool CanReplace { get; set; }

        public string NullFile { get; set; }

        public string Time { get; set; }

        /// <summary>Folder (under the cache) of the slot's html page; empty for a slot without one.</summary>
        public string Html { get; set; } = string.Empty;

        public string FontBgImg { get; set; }

        public string FontInitBgImg { get; set; }

        /// <summary>Id of the scene whose text background follows this slot's media.</summary>
        public string UpdateFontReplayId { get; set; }

        public List<Text> Texts { get; set; } = new List<Text>();
    }

    /// <summary>
    /// A text of a template slot (saved with the project's texts).
    /// </summary>
    public class Text
    {
        /// <summary>The slot the text belongs to.</summary>
        public string ClipID { get; set; }
    }

    /// <summary>
    /// A catalog of the template browser.
    /// </summary>
    public class TpGroup
    {
        public string GroupName { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<TemplateModel> Items { get; } = new System.Collections.ObjectModel.ObservableCollection<TemplateModel>();
    }
}
