using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using MovieMaker.Models.Interfaces;

namespace MovieMaker.Models.CustomerListBoxModel
{
    /// <summary>
    /// A category (tab) of material tiles; its name is what the tab shows.
    /// </summary>
    public class MaterialModelCategory : ObservableObject, ICategory
    {
        private string _CategoryName;

        public string CategoryName
        {
            get { return _CategoryName; }
            set { Set(ref _CategoryName, value); }
        }

        public ObservableCollection<IListBoxItemData> ItemsInfo { get; } = new ObservableCollection<IListBoxItemData>();

        public ObservableCollection<IListBoxItemData> Items
        {
            get { return ItemsInfo; }
        }

        /// <summary>
        /// Always the number of tiles; assigning any value (callers use -1 or the new count after
        /// changing the tiles) tells bound views to read it again.
        /// </summary>
        public int Count
        {
            get { return ItemsInfo.Count; }
            set { RaisePropertyChanged(nameof(Count)); }
        }

        /// <summary>Selects every tile except the import tile.</summary>
        public void SelectedAll()
        {
            foreach (var item in ItemsInfo)
            {
                if (!item.IsImport)
                {
                    item.IsSelected = true;
                }
            }
        }

        public void UnSelectedAll()
        {
            foreach (var item in ItemsInfo)
            {
                item.IsSelected = false;
            }
        }

        public override string ToString()
        {
            return CategoryName;
        }
    }
}
