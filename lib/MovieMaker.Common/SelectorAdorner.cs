using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace MovieMaker.Common
{
    /// <summary>
    /// Rubber-band selection rectangle from StartPoint to the current mouse point, in the adorned
    /// element's coordinates.
    /// </summary>
    public class SelectorAdorner : Adorner
    {
        /// <summary>
        /// Frozen, so every instance can share them across threads without change tracking.
        /// </summary>
        private static readonly Brush s_fill = CreateFill();
        private static readonly Pen s_border = CreateBorder();

        public SelectorAdorner(UIElement adornedElement, Point start)
            : base(adornedElement)
        {
            StartPoint = start;
            // Not hit-testable, so the mouse keeps reaching the element beneath while dragging.
            IsHitTestVisible = false;
        }

        public Point? StartPoint { get; private set; }

        public Point? EndPoint { get; private set; }

        public void UpdateVisual(Point current)
        {
            EndPoint = current;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn until the first UpdateVisual.
            if (StartPoint != null && EndPoint != null)
            {
                // Rect(Point, Point) normalises the corners: start (50,40) with current (10,10)
                // gives x 10, y 10, width 40, height 30, so dragging up or left works.
                drawingContext.DrawRectangle(s_fill, s_border, new Rect(StartPoint.Value, EndPoint.Value));
            }
        }

        private static Brush CreateFill()
        {
            // Alpha 0x40 is 64 of 255, about 25% opacity.
            var brush = new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF));
            brush.Freeze();
            return brush;
        }

        private static Pen CreateBorder()
        {
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF)), 1);
            pen.Freeze();
            return pen;
        }
    }
}
