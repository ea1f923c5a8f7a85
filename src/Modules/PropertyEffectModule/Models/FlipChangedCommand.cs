/*
 * Undoable command for one flip flag of a PropertyVM, chosen by name. Execute writes the new
 * boolean to FlipH or FlipV, and Undo writes the old boolean to the same property. The name is
 * matched against exactly "FlipH" and "FlipV".
 */
using System;


namespace WelteTra.Modules.PropertyEffectModule.Models
{
    /* FlipChangedCommand */
    public class FlipChangedCommand : Service.RedoUndoCommand
    {

        ///Constructor

        // propertyName = FlipH or FlipV. 
        public FlipChangedCommand(PropertyVM vm, bool newValue, bool oldValue, String propertyName)
        {
            m_vm = vm;
            m_newValue = newValue;
            m_oldValue = oldValue;
            m_propertyName = propertyName;
        }

        ///Command Execution 
        public void Execute()
        {
            // Matching is case-sensitive; any other name, or null, falls to default and changes
            // nothing.
            switch (m_propertyName)
            {
                case "FlipH": m_vm.FlipH = m_newValue;
                    break;
                case "FlipV": m_vm.FlipV = m_newValue;
                    break;
                default: break;
            }

        }

        ///Undo a Command
        public void Undo()
        {
            // Undo uses the same name match as Execute, so an unknown name makes it do nothing as
            // well.
            switch (m_propertyName)
            {
                case "FlipH": m_vm.FlipH = m_oldValue;
                    break;
                case "FlipV": m_vm.FlipV = m_oldValue;
                    break;
                default: break;
            }
        }

        PropertyVM m_vm;
        bool m_newValue;
        bool m_oldValue;
        String m_propertyName;

    }
}
