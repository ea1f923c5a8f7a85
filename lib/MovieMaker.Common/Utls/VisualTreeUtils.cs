using System.Windows;
using System.Windows.Media;

namespace MovieMaker.Common.Utls
{
    public static class VisualTreeUtils
    {
        /// <summary>Depth-first search below root for the first T named name; null if none.</summary>
        public static T FindVisualChildItem<T>(DependencyObject root, string name) where T : FrameworkElement
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                // A match is tested before its own children are searched, so the first match in
                // child order wins over deeper ones. An element with the right name but the wrong
                // type is searched below as well.
                if (child is T element && element.Name == name)
                {
                    return element;
                }
                T found = FindVisualChildItem<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            // Also returned when root has no visual children.
            return null;
        }
    }
}
