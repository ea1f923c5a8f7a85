using System;
using System.Windows;
using System.Windows.Media;

namespace WelteTra.CustomControls
{
    /// <summary>
    /// A dimmed overlay of the given size over its owner. Once shown it shows the content window
    /// modally on top of itself, passes the content's result to windowClosed and closes with that
    /// result.
    /// </summary>
    public class MaskPanel : Window
    {
        private readonly Window content;
        private readonly Action<bool> windowClosed;

        public MaskPanel(double width, double height, Window content, Action<bool> windowClosed)
        {
            this.content = content;
            this.windowClosed = windowClosed;
            Width = width;
            Height = height;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ContentRendered += MaskPanel_ContentRendered;
        }

        private void MaskPanel_ContentRendered(object sender, EventArgs e)
        {
            content.Owner = this;
            content.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool result = content.ShowDialog() == true;
            windowClosed?.Invoke(result);
            DialogResult = result;
        }
    }
}
