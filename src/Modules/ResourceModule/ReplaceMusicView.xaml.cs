using System.Windows;
using WelteTra.Modules.ResourceModule.MyFiles.ViewModels;

namespace WelteTra.Modules.ResourceModule
{
    /// <summary>
    /// The dialog that replaces the template's background music. OK closes it with true once the
    /// music has been replaced.
    /// </summary>
    public partial class ReplaceMusicView : Window
    {
        private readonly ReplaceMusicVM _vm;

        public ReplaceMusicView(ReplaceMusicVM vm)
        {
            InitializeComponent();
            _vm = vm;
            DataContext = vm;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_vm.Apply())
            {
                DialogResult = true;
            }
        }
    }
}
