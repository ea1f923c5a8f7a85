using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace MovieMaker.PropertyEditModule
{
    /// <summary>
    /// The clip property editor panel: rotate, flip, contrast/saturation/brightness, 3D LUT,
    /// reset, undo and OK. Everything is bound by name to its DataContext, the editor's view model,
    /// which the program sets when a clip is chosen for editing.
    /// </summary>
    public partial class PropertyEditMainView : UserControl
    {
        private double m_dragStart;

        public PropertyEditMainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A drag is one undo step: the view model records none of its moves (RecordStep), and at
        /// its end the start value is put back unrecorded and the end value set again, recorded.
        /// </summary>
        private void Slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            m_dragStart = ((Slider)sender).Value;
            SetRecordStep(false);
        }

        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var slider = (Slider)sender;
            var end = slider.Value;
            slider.Value = m_dragStart;
            SetRecordStep(true);
            slider.Value = end;
        }

        private void SetRecordStep(bool record)
        {
            DataContext?.GetType().GetProperty("RecordStep")?.SetValue(DataContext, record);
        }

        /// <summary>
        /// The view model stores a slider position without sending it; its DoBsc applies the three
        /// positions. It runs after the binding has written the new value back, and only for a
        /// change the user made (dragged, clicked on the track, or keyed), not for values the view
        /// model pushes.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = (Slider)sender;
            if (!slider.IsMouseCaptureWithin && !slider.IsKeyboardFocusWithin && !slider.IsMouseOver)
            {
                return;
            }
            object viewModel = DataContext;
            var doBsc = viewModel?.GetType().GetMethod("DoBsc", Type.EmptyTypes);
            if (doBsc != null)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => doBsc.Invoke(viewModel, null)));
            }
        }
    }
}
