/*
 * Hosts the splash's LoadingView in a HostVisual placed inside VisualWrapper, a FrameworkElement
 * that exposes one visual child. Callers await Complated to wait until the loading view finishes.
 */
using MovieMaker.LogFactory.ITF;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace WelteTra.AppStart
{
    [System.Windows.Markup.ContentProperty("Child")]
    public class VisualWrapper : VisualWrapper<Visual>
    { }

    [System.Windows.Markup.ContentProperty("Child")]
    public class VisualWrapper<T> : FrameworkElement where T : Visual
    {

        private T _child;
        public T Child
        {
            get { return _child; }
            set
            {
                // The old child is removed before the new one is added, so the element never
                // reports more than one visual child.
                if (_child != null)
                    RemoveVisualChild(_child);
                _child = value;
                if (_child != null)
                    AddVisualChild(_child);
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 is valid, and only while a child is set.
            if (_child != null && index == 0)
                return _child;
            else
                throw new ArgumentOutOfRangeException("index");
        }
        protected override int VisualChildrenCount
        {
            get { return _child == null ? 0 : 1; }
        }
    }

    /// <summary>
    /// AppStartWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AppStartWindow : Window
    {
        private ILog _Logger;
        private LoadingView _loadingView;

        public AppStartWindow()
        {
            InitializeComponent();
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CreateLoadView();
        }

        private void CreateLoadView()
        {
            _loadingView = new LoadingView();
            this.Player1.Child = new HostVisual();
            new VisualTargetPresentationSource(this.Player1.Child as HostVisual).RootVisual = _loadingView;
        }

        /// <summary>
        /// _loadingView is only assigned by the Loaded handler, so this must be called after the
        /// window has loaded.
        /// </summary>
        public async Task Complated()
        {
            await _loadingView.ComplatedAsync();
        }

    }
}
