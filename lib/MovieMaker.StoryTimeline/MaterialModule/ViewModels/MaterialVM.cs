using System.Collections.ObjectModel;
using System.ComponentModel;
using MovieMaker.MaterialModule.Models;

namespace MovieMaker.MaterialModule.ViewModels
{
    /// <summary>
    /// View model of the material library: its tabs and the one currently selected.
    /// </summary>
    public class MaterialVM : INotifyPropertyChanged
    {
        private MaterialItem currentMaterialItem;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The collection instance is never replaced, so bindings to it stay valid; only its
        /// contents change.
        /// </summary>
        public ObservableCollection<MaterialItem> MaterialItems { get; } = new ObservableCollection<MaterialItem>();

        public MaterialItem CurrentMaterialItem
        {
            get { return currentMaterialItem; }
            set
            {
                // Reference comparison: assigning the same item raises no event, which also ends
                // binding feedback loops.
                if (currentMaterialItem == value)
                {
                    return;
                }
                currentMaterialItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentMaterialItem)));
            }
        }
    }
}
