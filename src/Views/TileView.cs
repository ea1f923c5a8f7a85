using System.Windows;
using System.Windows.Controls;

namespace WelteTra.Views
{
    /// <summary>
    /// Defines a view mode that displays a DataTemplate for each item. 
    /// </summary>
    /// <QualityBand>Preview</QualityBand>
    public class TileView : ViewBase
    {
        /// <summary>
        /// Template for each item in this ListView view mode.
        /// </summary>
        private DataTemplate itemTemplate;

        /// <summary>
        /// Gets or sets item template 
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; }
        }

        /// <summary>
        /// Gets the default style key for the view.
        /// </summary>
        protected override object DefaultStyleKey
        {
            // The key uses the runtime type, so a subclass needs its own TileView and TileViewItem
            // resources under its type.
            get { return new ComponentResourceKey(this.GetType(), "TileView"); }
        }

        /// <summary>
        /// Get default item container style
        /// </summary>
        protected override object ItemContainerDefaultStyleKey
        {
            get { return new ComponentResourceKey(this.GetType(), "TileViewItem"); }
        }
    }
}
