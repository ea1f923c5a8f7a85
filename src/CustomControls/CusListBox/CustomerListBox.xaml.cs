/*
 * Code-behind for a WPF list of material tiles, plus a converter used by its XAML. It handles
 * rubber-band selection, hover previews, tile zoom, category switching and drag start. A press on
 * listBox clears the selection unless Ctrl or Shift is held and places a SelectorAdorner. Moves on
 * scrllMaterial then stretch the adorner, feed its rectangle to UpdateSelection and scroll at the
 * edges. Mouse up removes the adorner and releases capture. Hovering a non-import tile hands a
 * preview request to an EventQueue, whose handler sends it through the Messenger only while the
 * mouse is still over a tile. Leaving the tile cancels the request and hides the preview.
 */
using MovieMaker.Common;
using MovieMaker.Common.Base;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.CustomerListBoxModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WelteTra.CustomControls.CusListBox
{
    /// <summary>
    /// CustomerListBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerListBox
    {
        #region 私有变量

        private double orgWidth = 144;
        private double orgHeight = 108;
        private int minWidth = 120;
        private int minHeight = 116;
        /// <summary>
        /// Passed to the EventQueue together with PreviewHandler; it is not read anywhere else.
        /// </summary>
        private readonly int m_delay = 1000;
        private object m_lock = new object();
        private ICustomerListBoxData m_vm;
        /// <summary>
        /// Created in the constructor, so it exists before any tile can raise MouseEnter.
        /// </summary>
        private EventQueue m_previewEventQueue;
        /// <summary>
        /// Hover and normal backgrounds for import tiles, each built on first use and then shared
        /// by every import tile.
        /// </summary>
        private ImageBrush m_borderMouseEnter;
        /// <summary>
        /// Written by the enter and leave handlers and read in PreviewHandler, which marshals its
        /// send onto the Dispatcher.
        /// </summary>
        private volatile bool m_isMouseOver = false;
        private ImageBrush m_borderMouseLeaveBg;
        /// <summary>
        /// The rubber band currently on listBox; set on mouse down and set to null on mouse up.
        /// </summary>
        private SelectorAdorner adorner;
        /// <summary>
        /// Stored in this control's coordinates, the same frame border_MouseMove measures against.
        /// </summary>
        private Point m_dragStart;
        /// <summary>
        /// Turns on rubber-band selection in listBox_MouseLeftButtonDown and
        /// scrllMaterial_PreviewMouseMove; false by default.
        /// </summary>
        public static readonly DependencyProperty EnableSelectProperty =
          DependencyProperty.Register("EnableSelect", typeof(bool), typeof(CustomerListBox), new PropertyMetadata(false));

        /// <summary>
        /// Bindable flag, false by default.
        /// </summary>
        public static readonly DependencyProperty EnableAddProperty =
     DependencyProperty.Register("EnableAdd", typeof(bool), typeof(CustomerListBox), new PropertyMetadata(false));
        #endregion
        #region 公共属性
        public bool EnableSelect
        {
            get { return (bool)GetValue(EnableSelectProperty); }
            set { SetValue(EnableSelectProperty, value); }

        }
        public bool EnableAdd
        {
            get { return (bool)GetValue(EnableAddProperty); }
            set { SetValue(EnableAddProperty, value); }

        }
        #endregion
        #region 构造函数
        public CustomerListBox()
        {
            InitializeComponent();
            m_previewEventQueue = new EventQueue(PreviewHandler, m_delay);
            this.DataContextChanged += CustomerListBox_DataContextChanged;
        }
        #endregion
        #region 事件处理
        /// <summary>
        /// Receives the Tuple&lt;Point, MaterialModel&gt; queued by border_MouseEnter. It re-checks
        /// m_isMouseOver because the pointer may have left before the queue calls back. It then
        /// sends the point and model with Visibility.Visible under the ShowPreviewWindow token.
        /// </summary>
        void PreviewHandler(object sender, object arg)
        {
            if (m_isMouseOver == false)
                return;
            var preview = arg as Tuple<Point, MaterialModel>;
            if (preview == null)
                return;
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (m_vm != null)
                    MVVMLight.Messaging.Messenger.Default.Send<Tuple<Point, MaterialModel, Visibility>>(Tuple.Create<Point, MaterialModel, Visibility>(preview.Item1, preview.Item2, Visibility.Visible), MovieMaker.Models.Model.EnumType.MessageTokenType.ShowPreviewWindow);
            }));
        }
        void CustomerListBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becomes null when the new DataContext does not implement ICustomerListBoxData, which
            // turns ClearSelected and preview sends into no-ops.
            m_vm = e.NewValue as ICustomerListBoxData;
            listBox.Focus();
        }
        /// <summary>
        /// 鼠标点击的时候 就去取消一级列表的已选画面的选中状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region 鼠标左键点击区域选择
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            // A plain click starts a fresh selection; Ctrl or Shift keeps what is already
            // selected.
            if (!ctrl && !shift)
                ClearSelected();
            if (EnableSelect)
            {
                // Capture keeps moves coming to scrllMaterial when the pointer leaves it during a
                // drag; mouse up or a move without the button releases it.
                if (!ctrl && !shift)
                    scrllMaterial.CaptureMouse();
                var layer = AdornerLayer.GetAdornerLayer(listBox);
                if (layer != null)
                {
                    // The start point is in listBox coordinates, the same frame UpdateSelection
                    // compares tile bounds in.
                    adorner = new SelectorAdorner(listBox, e.GetPosition(listBox));
                    // Every adorner on listBox is removed before the new one is added, so a
                    // rectangle left from an earlier drag does not stay visible.
                    Adorner[] adorners = layer.GetAdorners(listBox);
                    if (adorners != null && adorners.Length > 0)
                    {
                        foreach (var a in adorners)
                        {
                            layer.Remove(a);
                        }
                    }
                    layer.Add(adorner);
                }
            }
            #endregion
        }
        private void ClearSelected()
        {
            if (m_vm == null || m_vm.CurrentSelected == null)
                return;
            m_vm.CurrentSelected.UnSelectedAll();
        }
        /// <summary>
        /// Maps the slider value to WrapPanel tile size: 1 → 96x96, 2 → 120x116, 3 → 144x134. The
        /// double is truncated first, so 2.7 gives 2 and 120x116. Any other value falls through
        /// with both sizes 0.
        /// </summary>
        private void zoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider can raise ValueChanged while the XAML is still being built, before the
            // templated WrapPanel exists.
            if (IsLoaded == false)
                return;
            WrapPanel wrapPanel = VisualTreeUtils.FindVisualChildItem<WrapPanel>(listBox, "wrapPanel");
            int newValue = (int)e.NewValue;
            double itemWidth = 0;
            double itemHeight = 0;
            switch (newValue)
            {
                case 1:
                    itemWidth = 96;
                    itemHeight = 96;
                    break;
                case 2:
                    itemWidth = 120;
                    itemHeight = 116;
                    break;
                case 3:
                    itemWidth = 144;
                    itemHeight = 134;
                    break;
            }
            wrapPanel.ItemWidth = itemWidth;
            wrapPanel.ItemHeight = itemHeight;
        }
        private void border_MouseEnter(object sender, MouseEventArgs e)
        {
            var border = sender as Border;
            if (border == null)
                return;
            var data = border.Tag as IListBoxItemData;
            if (data == null)
                return;
            m_isMouseOver = true;
            if (!data.IsImport)
            {
                // The tile's bottom-right corner in screen coordinates is the anchor for the
                // preview window.
                var point = border.PointToScreen(new Point(border.ActualWidth, border.ActualHeight));
                m_previewEventQueue.OnHandler(e, Tuple.Create<Point, MaterialModel>(point, (data as MaterialModelProxy).RealData));
            }
            else
            {
                if (m_borderMouseEnter == null)
                {
                    m_borderMouseEnter = new ImageBrush();
                    m_borderMouseEnter.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Themes/CommResources/lmport_big_pre.png"));
                }
                // Import tiles get no preview, only a swapped background.
                border.Background = m_borderMouseEnter;
            }
        }
        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = sender as Border;
            if (border == null)
                return;
            var data = border.Tag as IListBoxItemData;
            if (data == null)
                return;
            if (!data.IsImport)
            {
                // Clearing the queue drops a preview that has not fired yet. The Hidden message
                // with an empty point and null model closes one already shown.
                m_previewEventQueue.Clear();
                m_isMouseOver = false;
                MVVMLight.Messaging.Messenger.Default.Send<Tuple<Point, MaterialModel, Visibility>>(Tuple.Create<Point, MaterialModel, Visibility>(new Point(), null, Visibility.Hidden), MovieMaker.Models.Model.EnumType.MessageTokenType.ShowPreviewWindow);
            }
            else
            {
                if (m_borderMouseLeaveBg == null)
                {
                    m_borderMouseLeaveBg = new ImageBrush();
                    m_borderMouseLeaveBg.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Themes/CommResources/lmport_big_nor.png"));
                }
                border.Background = m_borderMouseLeaveBg;
            }
        }
        /// <summary>
        /// A press on a tile goes to the view model as a click on that tile, and marks where a
        /// drag would start.
        /// </summary>
        private void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_dragStart = e.GetPosition(this);
            (DataContext as CustomerListBoxViewModelBase)?.DoCmdPreviewMouseLeftButtonDown(((Border)sender).Tag);
        }
        /// <summary>
        /// Moving the pressed mouse past the system drag distance hands the tile to the view
        /// model's drag.
        /// </summary>
        private void border_MouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = e.GetPosition(this) - m_dragStart;
            // The view model's drag starts only while the left button is down and the pointer has
            // moved past the system drag distance on either axis from the press point.
            if (e.LeftButton == MouseButtonState.Pressed && (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
                (DataContext as CustomerListBoxViewModelBase)?.DoMouseMove(((Border)sender).Tag);
        }
        #endregion
        #region 私有方法
        private void navList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection on load and a change that removes nothing have no old category
            // to clear.
            if (IsLoaded == false)
            {
                e.Handled = true;
                return;
            }
            if (e.RemovedItems == null || e.RemovedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }
            var removeItem = e.RemovedItems[0] as ICategory;
            if (removeItem != null)
            {
                // Switching category unselects every item in the category that was left.
                removeItem.UnSelectedAll();
            }
        }
        #endregion

        private void navList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallowing Up and Down stops the arrow keys from changing the category.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        private void scrllMaterial_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A new MouseWheel event carrying the same device, timestamp and delta is raised
            // directly on scrllMaterial, so the scroll viewer itself receives the wheel input.
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            scrllMaterial.RaiseEvent(eventArg);
        }
        /// <summary>
        /// The area is in listBox coordinates. Tiles inside the area become selected; tiles outside
        /// it become unselected unless Ctrl or Shift is held, which keeps the existing selection.
        /// Import tiles are never touched. Items without a generated container are skipped.
        /// </summary>
        public void UpdateSelection(Rect area)
        {
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                // ContainerFromIndex gives null for items whose container has not been generated,
                // such as virtualized ones.
                var item = listBox.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (item != null)
                {
                    // Converts the tile's origin to listBox coordinates. For example, with area
                    // (0,0)-(200,150), a 120x116 tile at (130,0) intersects it and becomes
                    // selected.
                    var p = item.TranslatePoint(new Point(0, 0), listBox);
                    var r = new Rect(p.X, p.Y, item.ActualWidth, item.ActualHeight);
                    var data = item.DataContext as IListBoxItemData;
                    if (data != null && !data.IsImport)
                    {
                        if (r.IntersectsWith(area))
                        {
                            data.IsSelected = true;
                            // LastTimeSelectionStatus is kept equal to IsSelected on both
                            // branches.
                            data.LastTimeSelectionStatus = true;
                        }
                        else if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
                        {
                            data.IsSelected = false;
                            data.LastTimeSelectionStatus = false;
                        }
                    }
                }
            }
        }

        private void scrllMaterial_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move with the button up means the press ended without a mouse up reaching here.
            // Capture and the rectangle are cleaned up, but the adorner field stays set.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                if (scrllMaterial.IsMouseCaptured)
                {
                    scrllMaterial.ReleaseMouseCapture();
                }
                //  Remove the adorner from the adorner layer.
                var layer = AdornerLayer.GetAdornerLayer(listBox);
                if (layer != null && adorner != null)
                    layer.Remove(adorner);
            }
            if (e.LeftButton == MouseButtonState.Pressed && EnableSelect == true)
            {
                // The offsets compared below treat the listBox position as content coordinates of
                // scrllMaterial. With offset 200 and viewport 400, Y 190 scrolls up a line, Y 610
                // scrolls down, and Y 300 does nothing.
                var offsetY = this.scrllMaterial.ContentVerticalOffset;
                var viewPortHeight = this.scrllMaterial.ViewportHeight;
                var mousePointInListBox = e.GetPosition(listBox);
                if (adorner != null)
                {
                    adorner.UpdateVisual(e.GetPosition(listBox));
                    // The selection updates only once the adorner has both a start point and an
                    // end point.
                    if (adorner.StartPoint != null)
                    {
                        if (adorner.EndPoint != null)
                            UpdateSelection(new Rect(adorner.StartPoint.Value, adorner.EndPoint.Value));
                    }
                }
                if (mousePointInListBox.Y <= offsetY)
                {
                    this.scrllMaterial.LineUp();
                }
                else if (mousePointInListBox.Y >= offsetY + viewPortHeight)
                {
                    this.scrllMaterial.LineDown();
                }
            }

        }

        private void scrllMaterial_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var layer = AdornerLayer.GetAdornerLayer(listBox);
            if (layer != null && adorner != null)
                layer.Remove(adorner);
            // Nulling the field stops later moves from updating the selection until the next press
            // creates a new adorner.
            adorner = null;
            if (scrllMaterial.IsMouseCaptured)
            {
                scrllMaterial.ReleaseMouseCapture();
            }
        }
    }

    /// <summary>
    /// One-way converter: the value's text is parsed as an int, 0 gives Visible and any other
    /// number gives Collapsed. Text that is not an integer makes int.Parse throw.
    /// </summary>
    public class IntToVisibiltyConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return int.Parse(value.ToString()) == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back from Visibility to a number is not supported.
            throw new NotSupportedException();
        }
    }
}
