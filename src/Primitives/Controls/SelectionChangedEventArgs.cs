using System;

namespace WelteTra.Primitives.Controls
{
    /// <summary>
    /// Raised by DiagramCanvas when its selected item changes. SelectItem is the new item, or null
    /// when the selection was cleared.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public object SelectItem { get; }

        public SelectionChangedEventArgs(object selectItem)
        {
            SelectItem = selectItem;
        }
    }
}
