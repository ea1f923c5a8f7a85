using System;
using System.ComponentModel;
using System.Windows;
using MovieMaker.DependencyInjection;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.MVVM
{
    /// <summary>
    /// A window whose view model is created from VMType: it becomes the DataContext as soon as the
    /// view's InitializeComponent has run, and is disposed after the window has closed. In the
    /// designer (which has no services) it does neither.
    /// </summary>
    public class MetroView : Window
    {
        protected ILog m_logger;

        public MetroView()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            m_logger = this.GetService<ILog>();
        }

        /// <summary>
        /// The view model type; null for a window without one.
        /// </summary>
        protected virtual Type VMType => null;

        /// <summary>
        /// Raised by EndInit at the end of InitializeComponent.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            if (VMType != null && !DesignerProperties.GetIsInDesignMode(this))
            {
                DataContext = ViewModelFactory.Create(VMType);
            }
            base.OnInitialized(e);
        }

        /// <summary>
        /// The view model is disposed after the Closed handlers have run, as they may still use it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            (DataContext as IDisposable)?.Dispose();
        }
    }
}
