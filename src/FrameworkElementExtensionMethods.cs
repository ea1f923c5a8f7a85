/*
 * Runs an action on a FrameworkElement once it is loaded, either at once if already loaded or from
 * a one-shot Loaded handler.
 */
using System;
using System.Windows;

namespace WelteTra
{
    public static class FrameworkElementExtensionMethods
    {
        /// <summary>
        /// 等界面内容加载完成时执行某个操作
        /// </summary>
        /// <typeparam name="T">界面元素类型</typeparam>
        /// <param name="element">界面元素实例</param>
        /// <param name="action">界面元素加载完成后的操作</param>
        public static void DoWhenLoaded<T>(this T element, Action<T> action) where T : FrameworkElement
        {
            if (element.IsLoaded)
            {
                action(element);
            }
            else
            {
                RoutedEventHandler handler = null;
                handler = (sender, e) =>
                {
                    // The handler removes itself before acting, so a later reload does not run the
                    // action again.
                    element.Loaded -= handler;
                    action(element);
                };
                element.Loaded += handler;

            }
        }
    }
}
