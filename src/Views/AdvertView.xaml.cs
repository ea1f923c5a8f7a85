/*
 * Shows the ad page: when the ad service reports a message, it makes sure the browser plugin is
 * loaded and has a view, loads the message into it and hosts that view in AdvertBorder. Closing
 * detaches the view again.
 */
using WelteTra.AppStart;
using MovieMaker.DependencyInjection;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Plugin;
using System.Windows;
using System.Windows.Controls;


namespace WelteTra.Views
{
    /// <summary>
    /// AdvertView.xaml 的交互逻辑
    /// </summary>
    public partial class AdvertView : Window
    {
        public AdvertView(IPluginController pluginController)
        {
            InitializeComponent();
            LoadAdvert(pluginController);
        }
        private void LoadAdvert(IPluginController pluginController)
        {
            var adMessageService = Application.Current.GetService<IAdMessageService>();
            // With no ad message, or one without a message to show, the border stays empty.
            if (adMessageService.AdMessage == null)
            {
                return;
            }
            if (adMessageService.AdMessage.IsThereAMessage)
            {
                var isInited=true;
                if (pluginController.BrowserPlugin==null)
                {
                    // Waits up to 20000 ms for the browser plugin to load; on timeout nothing is
                    // shown.
                    isInited = pluginController.LoadBrowserTask.Wait(20000);
                }
                if (isInited)
                {
                    if (pluginController.BrowserPlugin.View == null)
                    {
                        pluginController.BrowserPlugin.CreateView();
                    }
                    var message = adMessageService.GetAdMessage();
                    pluginController.BrowserPlugin.RefershView(message);
                    AdvertBorder.Child = (UIElement)pluginController.BrowserPlugin.View;
                }
            }            
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Detaches the plugin's view so it is no longer a child of this window's border once
            // the window closes.
            AdvertBorder.Child = null;
            base.OnClosing(e);
        }
    }
}
