/*
 * Undoable command for one of three float sliders on a PropertyVM, picked by the name "CVal",
 * "BVal" or "SVal". Execute writes the new value to the named property and Undo writes the old
 * value back, so calling Execute again after Undo redoes the change.
 */
using System;


namespace WelteTra.Modules.PropertyEffectModule.Models
{
    /* SliderValueChangedCommand */
    public class SliderValueChangedCommand : Service.RedoUndoCommand
    {
        ///Constructor

        // propertyName = CVal, BVal or SVal. 
        public SliderValueChangedCommand(PropertyVM vm, float newValue, float oldValue, String propertyName)
        {
            m_vm = vm;
            m_newValue = newValue;
            m_oldValue = oldValue;
            m_propertyName = propertyName;
        }

        ///Command Execution 
        public void Execute()
        {
            // Names are matched exactly and case-sensitively; any other name, or null, changes
            // nothing.
            switch (m_propertyName)
            {
                case "CVal": m_vm.CVal = m_newValue;
                    break;
                case "BVal": m_vm.BVal = m_newValue;
                    break;
                case "SVal": m_vm.SVal = m_newValue;
                    break;
                default: break;
            }

        }

        ///Undo a Command
        public void Undo()
        {
            // The same switch as Execute, so Execute and Undo always touch the same property.
            switch (m_propertyName)
            {
                case "CVal": m_vm.CVal = m_oldValue;
                    break;
                case "BVal": m_vm.BVal = m_oldValue;
                    break;
                case "SVal": m_vm.SVal = m_oldValue;
                    break;
                default: break;
            }
        }

        PropertyVM m_vm;
        float m_newValue;
        float m_oldValue;
        String m_propertyName;

    }
}
