/*
 * A user control whose constructor only builds the elements declared in its XAML markup.
 */
using System.Windows.Controls;

namespace MovieMaker.UICommon
{
    public partial class LoadingControl : UserControl
    {
        public LoadingControl()
        {
            InitializeComponent();
        }
    }
}
