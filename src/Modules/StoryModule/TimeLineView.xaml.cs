using System.Windows.Controls;

namespace WelteTra.Modules.StoryModule
{
    /// <summary>
    /// The timeline region of the main window. It hosts the timeline control; files dropped on it
    /// are handed to the timeline by ShellViewDrop, at the drop point in its media panel.
    /// </summary>
    public partial class TimeLineView : UserControl
    {
        public TimeLineView()
        {
            InitializeComponent();
        }
    }
}
