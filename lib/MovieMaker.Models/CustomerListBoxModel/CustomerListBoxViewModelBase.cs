using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using MovieMaker.Models.Base;
using MovieMaker.Models.Interfaces;

namespace MovieMaker.Models.CustomerListBoxModel
{
    /// <summary>
    /// Base of the element-list view models shown by a CustomerListBox: the categories, the one
    /// shown, and the list's actions. An action a list does not override does nothing.
    /// </summary>
    public abstract class CustomerListBoxViewModelBase : ObservableObject, ICustomerListBoxData
    {
        private ICategory _CurrentSelected;
        private bool _IsTimeLineSelected;

        /// <summary>The list's buttons and tile gestures run the actions through these commands.</summary>
        protected CustomerListBoxViewModelBase()
        {
            CmdAdd = new CommandBase(DoCmdAdd);
            CmdImport = new CommandBase(DoImport);
            CmdDownload = new CommandBase(DoDownload);
            CmdDoubleClickDnld = new CommandBase(DoDoubleClickDnld);
            CmdDownloadAll = new CommandBase(DoDownloadAll);
            CmdYoutubeDownload = new CommandBase(DoYoutubeDownload);
        }

        public ICommand CmdAdd { get; }

        public ICommand CmdImport { get; }

        public ICommand CmdDownload { get; }

        public ICommand CmdDoubleClickDnld { get; }

        public ICommand CmdDownloadAll { get; }

        public ICommand CmdYoutubeDownload { get; }

        public ObservableCollection<ICategory> Categories { get; } = new ObservableCollection<ICategory>();

        public ICategory CurrentSelected
        {
            get { return _CurrentSelected; }
            set { Set(ref _CurrentSelected, value); }
        }

        /// <summary>True while the timeline selection is a clip (effects can be added to it).</summary>
        public bool IsTimeLineSelected
        {
            get { return _IsTimeLineSelected; }
            set { Set(ref _IsTimeLineSelected, value); }
        }

        /// <summary>Fills Categories.</summary>
        public abstract void LoadData();

        public virtual void DoMouseMove(object obj)
        {
        }

        public virtual void DoCmdAdd(object obj)
        {
        }

        public virtual void DoSelectAll(object obj)
        {
        }

        public virtual void DoImport(object obj)
        {
        }

        public virtual void DoDelete(object obj)
        {
        }

        public virtual void DoCmdPreviewMouseLeftButtonUp(object obj)
        {
        }

        public virtual void DoCmdPreviewMouseLeftButtonDown(object obj)
        {
        }

        public virtual void DoYoutubeDownload(object obj)
        {
        }

        public virtual void DoDownloadAll(object obj)
        {
        }

        public virtual void DoDoubleClickDnld(object obj)
        {
        }

        public virtual void DoDownload(object obj)
        {
        }
    }
}
