using System.Windows;
using System.Windows.Media;

namespace MovieMaker.Themes
{
    /// <summary>
    /// A window in the flat Metro look: a plain light surface with a thin accent border. Values a
    /// view sets in its own XAML win over these.
    /// </summary>
    public class MetroWindow : Window
    {
        private static readonly Brush AccentBrush = CreateFrozen(Color.FromRgb(0x2D, 0x89, 0xEF));

        public MetroWindow()
        {
            Background = Brushes.White;
            BorderBrush = AccentBrush;
            BorderThickness = new Thickness(1);
            UseLayoutRounding = true;
        }

        private static Brush CreateFrozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
