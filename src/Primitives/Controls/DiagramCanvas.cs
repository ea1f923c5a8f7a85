using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelteTra.Primitives.Controls
{
    /// <summary>
    /// The overlay over the player picture that holds CanvasItems. It keeps one selected item and
    /// raises SelectionChanged when that changes; a click on the empty canvas clears the selection.
    /// </summary>
    public class DiagramCanvas : Canvas
    {
        private CanvasItem selectedItem;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public DiagramCanvas()
        {
            // A transparent (not null) background makes the empty canvas take clicks.
            Background = Brushes.Transparent;
        }

        public CanvasItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem == value)
                {
                    return;
                }
                if (selectedItem != null)
                {
                    selectedItem.Selected = false;
                }
                selectedItem = value;
                if (selectedItem != null)
                {
                    selectedItem.Selected = true;
                }
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(selectedItem));
            }
        }

        /// <summary>
        /// Sizes the canvas to the picture area and lets every item recompute its place and scale.
        /// </summary>
        public void SetBounds(int width, int height)
        {
            Width = width;
            Height = height;
            foreach (CanvasItem item in Children.OfType<CanvasItem>().ToList())
            {
                item.UpdateLayoutLocation();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.OriginalSource == this)
            {
                SelectedItem = null;
            }
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (visualRemoved != null && visualRemoved == selectedItem)
            {
                SelectedItem = null;
            }
        }
    }
}
