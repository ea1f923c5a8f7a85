using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace MovieMaker.Common
{
    /// <summary>
    /// A half-transparent ghost of the dragged element that follows the cursor. It redraws
    /// whenever its AdornerLayer updates (the caller updates it on QueryContinueDrag).
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        private readonly Brush m_ghost;
        private readonly Point m_grabOffset;

        public DragDropAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            m_ghost = new VisualBrush(adornedElement) { Opacity = 0.6, Stretch = Stretch.None };
            m_grabOffset = Mouse.GetPosition(adornedElement);
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Mouse.GetPosition is not updated during DoDragDrop, so the cursor is read from Win32.
            NativePoint cursor;
            if (!GetCursorPos(out cursor))
            {
                return;
            }
            Point position = AdornedElement.PointFromScreen(new Point(cursor.X, cursor.Y));
            Size size = AdornedElement.RenderSize;
            drawingContext.DrawRectangle(m_ghost, null,
                new Rect(new Point(position.X - m_grabOffset.X, position.Y - m_grabOffset.Y), size));
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out NativePoint point);
    }
}
