using MovieMaker.Themes;

namespace MovieMaker.RegistModule
{
    /// <summary>
    /// The licence-key entry window; it closes with true once the key is accepted.
    /// </summary>
    public partial class LicenseKeyWindow : MetroWindow
    {
        public LicenseKeyWindow()
        {
            InitializeComponent();
            var viewModel = new LicenseKeyWindowVM();
            viewModel.Registered += (sender, e) => DialogResult = true;
            DataContext = viewModel;
        }
    }
}
