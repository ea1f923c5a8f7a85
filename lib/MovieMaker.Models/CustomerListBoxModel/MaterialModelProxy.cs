using System;
using GalaSoft.MvvmLight;
using MovieMaker.Common.Utls;
using MovieMaker.Models.Interfaces;

namespace MovieMaker.Models.CustomerListBoxModel
{
    /// <summary>
    /// A list tile showing a material: selection, import and download state for the view.
    /// </summary>
    public class MaterialModelProxy : ObservableObject, IListBoxItemData, IDownloadProgress
    {
        private bool _IsSelected;
        private bool _IsImport;
        private bool _IsAdded;
        private bool _IsDownloading;
        private bool _IsExist;
        private int _DnldProgress;
        private bool _IsLastClickItem;

        public MaterialModelProxy(MaterialModel model)
        {
            RealData = model;
        }

        public MaterialModel RealData { get; }

        public MaterialType DataType
        {
            get { return RealData._Type; }
        }

        public string ID
        {
            get { return RealData.ID; }
        }

        public string Name
        {
            get { return RealData.DisplayName; }
        }

        public string CategoryName
        {
            get { return RealData.Category; }
        }

        /// <summary>Selecting a tile records when (SelectedTime), so a selection keeps its order.</summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (value && !_IsSelected)
                {
                    SelectedTime = DateTime.Now;
                }
                Set(ref _IsSelected, value);
            }
        }

        public DateTime SelectedTime { get; private set; }

        public bool IsImport
        {
            get { return _IsImport; }
            set { Set(ref _IsImport, value); }
        }

        /// <summary>Tiles of downloadable elements belong to the application and cannot be deleted.</summary>
        public bool IsSystem
        {
            get { return RealData.ElementModel != null; }
        }

        public bool IsAdded
        {
            get { return _IsAdded; }
            set { Set(ref _IsAdded, value); }
        }

        /// <summary>Whether the material's files are on this machine (kept on the material).</summary>
        public bool IsDownload
        {
            get { return RealData.IsDownload; }
            set
            {
                if (RealData.IsDownload != value)
                {
                    RealData.IsDownload = value;
                    RaisePropertyChanged(nameof(IsDownload));
                }
            }
        }

        public bool IsDownloading
        {
            get { return _IsDownloading; }
            set { Set(ref _IsDownloading, value); }
        }

        /// <summary>True once a download put the material's files in place.</summary>
        public bool IsExist
        {
            get { return _IsExist; }
            set { Set(ref _IsExist, value); }
        }

        /// <summary>Download progress, 0..100.</summary>
        public int DnldProgress
        {
            get { return _DnldProgress; }
            set { Set(ref _DnldProgress, value); }
        }

        /// <summary>Flagging the tile as clicked records when (LastClickTime), for Shift+click ranges.</summary>
        public bool IsLastClickItem
        {
            get { return _IsLastClickItem; }
            set
            {
                if (value)
                {
                    LastClickTime = DateTime.Now;
                }
                Set(ref _IsLastClickItem, value);
            }
        }

        public DateTime LastClickTime { get; private set; }

        /// <summary>Selection before the current rubber-band or click gesture.</summary>
        public bool LastTimeSelectionStatus { get; set; }
    }
}
