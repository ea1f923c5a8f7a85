using System.Windows;

namespace WelteTra.Modules.ExportModule
{
    /// <summary>
    /// The export settings dialog; OK closes it with true and the caller reads the view model.
    /// </summary>
    public partial class SettingsView : Window
    {
        public SettingsView(ExportSettingVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
