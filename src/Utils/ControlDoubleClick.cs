/*
 * Attached property that runs an ICommand when a Control is double-clicked. Setting Command hooks
 * the control's PreviewMouseDoubleClick event. The handler then reads the command back from that
 * same control, checks CanExecute and executes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelteTra.Utils
{
    public class ControlDoubleClick : DependencyObject
    {

        //双击时执行的命令
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ControlDoubleClick), new PropertyMetadata(OnCommandChanged));

        //获取绑定的属性    
        public static ICommand GetCommand(Control target)
        {
            return (ICommand)target.GetValue(CommandProperty);
        }

        //赋值绑定的属性  
        public static void SetCommand(Control target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }

        private static void Element_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var command = GetCommand((sender as Control));
            // The command is run with a null parameter. The handler is attached only while a
            // command is set; a non-Control sender would throw here.
            if (command.CanExecute(null))
            {
                command.Execute(null);
                // Marking the event handled stops it from reaching the control's own double-click
                // handling once the command has run; when CanExecute is false the event continues.
                e.Handled = true;
            }
        }

        //属性变化事件绑定    
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Control).PreviewMouseDoubleClick -= Element_PreviewMouseDoubleClick;
            // The handler was removed just above, so replacing a command never subscribes twice;
            // only a non-null command re-attaches it, so clearing the property stops the handling.
            if (e.NewValue != null)
                (d as Control).PreviewMouseDoubleClick += Element_PreviewMouseDoubleClick;
        }
    }


}
