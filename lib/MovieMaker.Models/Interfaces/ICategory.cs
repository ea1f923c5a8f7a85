using System.Collections.ObjectModel;

namespace MovieMaker.Models.Interfaces
{
    /// <summary>
    /// A category (tab) of list tiles.
    /// </summary>
    public interface ICategory
    {
        string CategoryName { get; }

        ObservableCollection<IListBoxItemData> ItemsInfo { get; }

        /// <summary>The tiles as the list view binds them (the same collection as ItemsInfo).</summary>
        ObservableCollection<IListBoxItemData> Items { get; }

        /// <summary>
        /// Number of tiles. Callers assign it after changing the tiles (-1 or the new count) so
        /// that bound views read it again.
        /// </summary>
        int Count { get; set; }

        void SelectedAll();

        void UnSelectedAll();
    }
}
