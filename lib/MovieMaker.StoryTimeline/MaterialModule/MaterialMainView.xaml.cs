using System.Windows.Controls;

namespace MovieMaker.MaterialModule
{
    /// <summary>
    /// The material library view. Files dropped on it are imported into the selected category of
    /// its "Media" tab (WelteTra's MaterialDrop).
    /// </summary>
    public partial class MaterialMainView : UserControl
    {
        public MaterialMainView()
        {
            InitializeComponent();
        }
    }
}
