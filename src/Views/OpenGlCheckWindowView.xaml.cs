/*
 * Dialog shown when the OpenGL check fails: Continue sets DialogResult true, Close and Exit set it
 * false, the header drags the window and the help link opens the configured address.
 */
using MovieMaker.Common.Utls;
using MovieMaker.Config;
using MovieMaker.Config.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelteTra.Views
{
    /// <summary>
    /// OpenGlCheckFailedWindowView.xaml 的交互逻辑
    /// </summary>
    public partial class OpenGlCheckFailedWindowView : Window
    {

        public OpenGlCheckFailedWindowView()
        {
            InitializeComponent();
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window when it was opened with ShowDialog.
            DialogResult = false;
        }

        private void HeaderGrid_OnMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so other moves return early.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            DragMove();
            e.Handled = true;
        }

        private void HelpHyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            AppConfig appConfig = CachedConfigContext.Current.Get<AppConfig>();
            // Without an AppConfig the link does nothing.
            if (appConfig != null)
            {
                WebUriUtil.OpenUriBySystemDefaultBrowser(appConfig.OpenGlUpdateHelpUri);
            }
        }

        private void ButtonExit_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonContinue_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
