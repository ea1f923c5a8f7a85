using System.Collections.ObjectModel;
using System.ComponentModel;
using MovieMaker.Models.Interfaces;

namespace MovieMaker.MaterialModule.ViewModels
{
    /// <summary>
    /// Base of the material tabs' list view models: the tab's categories and the selected one.
    /// </summary>
    public class MaterialListBoxViewModelBase : INotifyPropertyChanged
    {
        private ICategory currentSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ICategory> Categories { get; } = new ObservableCollection<ICategory>();

        public ICategory CurrentSelected
        {
            get { return currentSelected; }
            set
            {
                if (currentSelected == value)
                {
                    return;
                }
                currentSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentSelected)));
            }
        }
    }
}
