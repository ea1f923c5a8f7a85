using System.Windows;

namespace WelteTra.DistributionModule.Windows
{
    /// <summary>
    /// Shown instead of the template editor when the chosen template is disabled. OK (or Esc)
    /// closes it.
    /// </summary>
    public partial class FeedBackView : Window
    {
        public FeedBackView()
        {
            InitializeComponent();
        }
    }
}
