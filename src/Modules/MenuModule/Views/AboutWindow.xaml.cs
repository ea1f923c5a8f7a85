using System.Reflection;
using System.Windows;

namespace WelteTra.Modules.MenuModule.Views
{
    /// <summary>
    /// The Help / About box: the program's name and version, taken from its assembly.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            txtName.Text = name.Name;
            txtVersion.Text = "Version " + name.Version;
        }
    }
}
