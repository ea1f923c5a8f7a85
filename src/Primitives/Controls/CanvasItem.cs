using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace WelteTra.Primitives.Controls
{
    /// <summary>
    /// An item on a DiagramCanvas that the user can select, move, resize and rotate. Its Content is
    /// stretched over the item by ContentBox, so resizing the item scales the content. The whole
    /// item is scaled with the canvas by SetScale and turned about its centre by SetRotate. While
    /// selected it shows a frame to drag it by, a corner handle to resize it and a handle above it
    /// to rotate it.
    /// </summary>
    public class CanvasItem : ContentControl
    {
        private const double MinItemSize = 10;

        private static readonly ControlTemplate ItemTemplate = (ControlTemplate)XamlReader.Parse(
            "<ControlTemplate TargetType='ContentControl'" +
            " xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'" +
            " xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" +
            "<Grid>" +
            "<Viewbox x:Name='PART_ContentBox' Stretch='Fill'><ContentPresenter/></Viewbox>" +
            "<Grid x:Name='PART_Handles' Visibility='Collapsed'>" +
            "<Thumb x:Name='PART_MoveThumb' Cursor='SizeAll'><Thumb.Template><ControlTemplate TargetType='Thumb'>" +
            "<Border Background='{TemplateBinding Background}' BorderBrush='#B0FFFFFF' BorderThickness='3'/>" +
            "</ControlTemplate></Thumb.Template></Thumb>" +
            "<Thumb x:Name='PART_ResizeThumb' Cursor='SizeNWSE' Width='9' Height='9' Margin='0,0,-4,-4'" +
            " HorizontalAlignment='Right' VerticalAlignment='Bottom'><Thumb.Template><ControlTemplate TargetType='Thumb'>" +
            "<Rectangle Fill='White' Stroke='#FF404040'/></ControlTemplate></Thumb.Template></Thumb>" +
            "<Thumb x:Name='PART_RotateThumb' Cursor='Hand' Width='11' Height='11' Margin='0,-22,0,0'" +
            " HorizontalAlignment='Center' VerticalAlignment='Top'><Thumb.Template><ControlTemplate TargetType='Thumb'>" +
            "<Ellipse Fill='White' Stroke='#FF404040'/></ControlTemplate></Thumb.Template></Thumb>" +
            "</Grid>" +
            "</Grid>" +
            "</ControlTemplate>");

        private readonly ScaleTransform scaleTransform = new ScaleTransform();
        private readonly RotateTransform rotateTransform = new RotateTransform();
        private FrameworkElement contentBox;
        private FrameworkElement handles;
        private Thumb moveThumb;
        private bool editable;
        private bool selected;

        public CanvasItem()
        {
            Template = ItemTemplate;
            var transforms = new TransformGroup();
            transforms.Children.Add(scaleTransform);
            transforms.Children.Add(rotateTransform);
            RenderTransform = transforms;
            SizeChanged += (s, e) => UpdateRotateCenter();
        }

        /// <summary>
        /// The stretched container of Content. Its size over the content's own size is the scale
        /// at which the content is drawn.
        /// </summary>
        public FrameworkElement ContentBox
        {
            get
            {
                ApplyTemplate();
                return contentBox;
            }
        }

        /// <summary>
        /// True lets the content take the mouse (for example to edit text) and the item is dragged
        /// by its frame; false makes the whole item a drag handle.
        /// </summary>
        public bool Editable
        {
            get { return editable; }
            set
            {
                editable = value;
                ApplyEditable();
            }
        }

        /// <summary>
        /// Angle in degrees, clockwise. SetRotate applies it.
        /// </summary>
        public double Rotate { get; set; }

        /// <summary>
        /// An item can be selected while it is enabled and visible.
        /// </summary>
        public bool SelectEnable
        {
            get { return IsEnabled && Visibility == Visibility.Visible; }
        }

        /// <summary>
        /// Set by the DiagramCanvas when its SelectedItem changes; a selected item shows its
        /// handles.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            internal set
            {
                selected = value;
                if (handles != null)
                {
                    handles.Visibility = selected ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            contentBox = GetTemplateChild("PART_ContentBox") as FrameworkElement;
            handles = GetTemplateChild("PART_Handles") as FrameworkElement;
            moveThumb = GetTemplateChild("PART_MoveThumb") as Thumb;
            var resizeThumb = GetTemplateChild("PART_ResizeThumb") as Thumb;
            var rotateThumb = GetTemplateChild("PART_RotateThumb") as Thumb;

            moveThumb.DragDelta += MoveThumb_DragDelta;
            moveThumb.DragCompleted += (s, e) => OnMoveCompleted();
            resizeThumb.DragDelta += ResizeThumb_DragDelta;
            resizeThumb.DragCompleted += (s, e) => OnSizeCompleted();
            rotateThumb.DragDelta += RotateThumb_DragDelta;
            ApplyEditable();
            Selected = selected;
        }

        /// <summary>
        /// Widens (or narrows) the item by delta unscaled pixels and moves it so that its left
        /// edge stays where it is on the canvas at the current rotation.
        /// </summary>
        public void SetWidthWithRotate(double delta)
        {
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            delta = Math.Max(delta, MinItemSize - width);
            double angle = Rotate * Math.PI / 180;
            MoveBy(-delta / 2 * (1 - Math.Cos(angle)) * scaleTransform.ScaleX, delta / 2 * Math.Sin(angle) * scaleTransform.ScaleY);
            Width = width + delta;
        }

        /// <summary>
        /// Makes the item delta unscaled pixels taller (or shorter) and moves it so that its top
        /// edge stays where it is on the canvas at the current rotation.
        /// </summary>
        public void SetHeightWithRotate(double delta)
        {
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            delta = Math.Max(delta, MinItemSize - height);
            double angle = Rotate * Math.PI / 180;
            MoveBy(-delta / 2 * Math.Sin(angle) * scaleTransform.ScaleX, -delta / 2 * (1 - Math.Cos(angle)) * scaleTransform.ScaleY);
            Height = height + delta;
        }

        /// <summary>
        /// Scales the whole item from its top-left corner, for example by the canvas size over
        /// the size the item's pixels are measured against.
        /// </summary>
        public void SetScale(double scaleX, double scaleY)
        {
            scaleTransform.ScaleX = scaleX;
            scaleTransform.ScaleY = scaleY;
            UpdateRotateCenter();
        }

        /// <summary>
        /// Stores the angle in Rotate and turns the item about its centre.
        /// </summary>
        public void SetRotate(double angle)
        {
            Rotate = angle;
            rotateTransform.Angle = angle;
            UpdateRotateCenter();
        }

        /// <summary>
        /// Called when the user has finished dragging the item.
        /// </summary>
        protected internal virtual void OnMoveCompleted()
        {
        }

        /// <summary>
        /// Called when the item's size has been changed by the user or by its content. The base
        /// keeps the rotation centre in the middle of the new size.
        /// </summary>
        protected internal virtual void OnSizeCompleted()
        {
            UpdateRotateCenter();
        }

        /// <summary>
        /// Called by the DiagramCanvas after its size changed. The base re-applies scale and
        /// rotation; derived items also recompute their place on the canvas.
        /// </summary>
        protected internal virtual void UpdateLayoutLocation()
        {
            SetRotate(Rotate);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (VisualTreeHelper.GetParent(this) is DiagramCanvas diagram && SelectEnable && !Selected)
            {
                diagram.SelectedItem = this;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The thumb reports the change in the item's own (scaled, rotated) coordinates.
            Vector change = RenderTransform.Value.Transform(new Vector(e.HorizontalChange, e.VerticalChange));
            MoveBy(change.X, change.Y);
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetWidthWithRotate(e.HorizontalChange);
            SetHeightWithRotate(e.VerticalChange);
        }

        private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (VisualTreeHelper.GetParent(this) is UIElement parent)
            {
                Point center = TranslatePoint(new Point(ActualWidth / 2, ActualHeight / 2), parent);
                Point mouse = Mouse.GetPosition(parent);
                // The handle sits above the centre, so pointing straight up is 0 degrees.
                SetRotate(Math.Atan2(mouse.Y - center.Y, mouse.X - center.X) * 180 / Math.PI + 90);
            }
        }

        private void MoveBy(double x, double y)
        {
            double left = Canvas.GetLeft(this);
            double top = Canvas.GetTop(this);
            Canvas.SetLeft(this, (double.IsNaN(left) ? 0 : left) + x);
            Canvas.SetTop(this, (double.IsNaN(top) ? 0 : top) + y);
        }

        private void UpdateRotateCenter()
        {
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            rotateTransform.CenterX = width * scaleTransform.ScaleX / 2;
            rotateTransform.CenterY = height * scaleTransform.ScaleY / 2;
        }

        private void ApplyEditable()
        {
            if (contentBox != null)
            {
                contentBox.IsHitTestVisible = editable;
                moveThumb.Background = editable ? null : Brushes.Transparent;
            }
        }
    }
}
