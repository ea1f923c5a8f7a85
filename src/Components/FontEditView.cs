using System.Windows.Controls;

namespace WelteTra.Components
{
    /// <summary>
    /// The text edit view shown in the shell's edit region while a caption is edited; the player
    /// checks for it to know whether a text edit is still open.
    /// </summary>
    public class FontEditView : UserControl
    {
    }
}
