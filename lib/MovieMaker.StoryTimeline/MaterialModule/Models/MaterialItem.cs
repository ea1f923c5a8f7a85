using System.Windows;

namespace MovieMaker.MaterialModule.Models
{
    /// <summary>
    /// One tab of the material library: its header text ("Media", ...) and its content view,
    /// whose DataContext is the tab's list view model.
    /// </summary>
    public class MaterialItem
    {
        public MaterialItem(string materialHeader, FrameworkElement materialContent)
        {
            MaterialHeader = materialHeader;
            MaterialContent = materialContent;
        }

        public string MaterialHeader { get; }

        public FrameworkElement MaterialContent { get; }
    }
}
