/*
 * Shows a borderless-dragged window, owned by the main window, that hosts a browser control. The
 * control's layout is suspended from construction until the first render, and the browser is
 * disposed when the window closes. The private constructor does the shared setup; the public one
 * also sets the address. A checkbox writes the inverse of its state to the ShowAD preference.
 */
using WelteTra.CustomControls;
using MovieMaker.Bll.Repostories;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Base;
using MovieMaker.Infrastructure.Entities;
using MovieMaker.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace WelteTra.Views
{
    public partial class AdvertisingWindow : Window
    {
        private AdvertisingWindow()
        {
            InitializeComponent();
            webBrowser.SuspendLayout();
            Owner = System.Windows.Application.Current.MainWindow;
        }

        public AdvertisingWindow(string browserUri)
            : this()
        {
            // A blank address keeps whatever address the control already has.
            if (!string.IsNullOrWhiteSpace(browserUri))
            {
                webBrowser.UrlAddress = browserUri;
            }

            Loaded += (sender, e) =>
                {
                    this.UpdateLayout();
                };
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Resumes the layout that was suspended in the constructor, once the window content
            // has rendered.
            webBrowser.ResumeLayout();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Disposes the browser after the base close handling has run.
            webBrowser.DisposeBrowser();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ch_messageChoose_Click(object sender, RoutedEventArgs e)
        {
            // Checking the box sets ShowAD to false.
            UserPreferencesService.ShowAD = !ch_messageChoose.IsChecked.Value;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is valid only while the left button is down, so other mouse moves are
                // ignored.
                this.DragMove();
            }
        }
    }
}
