using System.Windows.Controls;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;

namespace MovieMaker.MaterialModule
{
    /// <summary>
    /// The material library view, shown in the main region by the media module. Files dropped on
    /// it are imported into the selected category of its "Media" tab (WelteTra's MaterialDrop).
    /// </summary>
    public partial class MaterialMainView : UserControl, IView
    {
        public MaterialMainView()
        {
            InitializeComponent();
        }

        public string ModuleName
        {
            get { return "MediaModule"; }
        }

        public string RegionName
        {
            get { return RegionNames.MainRegion; }
        }

        public void Activate()
        {
        }
    }
}
