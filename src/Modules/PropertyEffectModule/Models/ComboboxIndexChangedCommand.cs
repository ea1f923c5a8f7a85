/*
 * Undoable command for a PropertyVM's SelectedLUT. Execute writes the new string and Undo writes
 * the old one, so calling Execute again after Undo repeats the change.
 */
namespace WelteTra.Modules.PropertyEffectModule.Models
{
    /* ComboboxIndexChangedCommand */
    public class ComboboxIndexChangedCommand : Service.RedoUndoCommand
    {
        ///Constructor
        public ComboboxIndexChangedCommand(PropertyVM propertyViewModel, string newVal, string oldValue)
        {
            m_vm = propertyViewModel;
            m_newValue = newVal;
            m_oldValue = oldValue;
        }

        ///Command Execution 
        public void Execute()
        {
            // The value is assigned as given, including null.
            m_vm.SelectedLUT = m_newValue;
        }

        ///Undo a Command
        public void Undo()
        {
            m_vm.SelectedLUT = m_oldValue;
        }

        PropertyVM m_vm;
        string m_newValue;
        string m_oldValue;
    }
}
