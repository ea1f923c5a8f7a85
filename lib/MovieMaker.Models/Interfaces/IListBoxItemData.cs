using System;

namespace MovieMaker.Models.Interfaces
{
    /// <summary>
    /// One tile of a CustomerListBox.
    /// </summary>
    public interface IListBoxItemData
    {
        string ID { get; }

        string Name { get; }

        string CategoryName { get; }

        bool IsSelected { get; set; }

        /// <summary>True for the "import files" tile.</summary>
        bool IsImport { get; }

        /// <summary>True for tiles that cannot be deleted.</summary>
        bool IsSystem { get; }

        /// <summary>True once the material was added to the timeline.</summary>
        bool IsAdded { get; set; }

        bool IsDownload { get; }

        bool IsDownloading { get; }

        bool IsLastClickItem { get; set; }

        bool LastTimeSelectionStatus { get; set; }

        DateTime LastClickTime { get; }

        DateTime SelectedTime { get; }
    }
}
