using System.Windows.Controls;

namespace WelteTra.Shell
{
    /// <summary>
    /// A row of module menu buttons; each button given to AddMenuButton is appended to the row.
    /// </summary>
    public class MenuView : UserControl
    {
        private readonly StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };

        public MenuView()
        {
            Content = buttons;
        }

        public RadioButton AddMenuButton
        {
            set { buttons.Children.Add(value); }
        }
    }
}
