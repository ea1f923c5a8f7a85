/*
 * Undoable command for a PropertyVM's Angle, implementing RedoUndoCommand so it can sit on
 * RedoUndoManager's stacks. Execute sets the angle given as newValue; Undo writes 360 minus that
 * angle.
 */
namespace WelteTra.Modules.PropertyEffectModule.Models
{
    /* AngleChangedCommand */
    public class AngleChangedCommand : Service.RedoUndoCommand
    {
        ///Constructor
        public AngleChangedCommand(PropertyVM vm, int newValue, int oldValue)
        {
            m_vm = vm;
            m_newAngle = newValue;
            m_oldAngle = oldValue;
        }

        ///Command Execution 
        public void Execute()
        {
            m_vm.Angle = m_newAngle;
        }

        ///Undo a Command
        public void Undo()
        {
            m_vm.Angle = 360 - m_newAngle;
        }

        PropertyVM m_vm;
        int m_newAngle;
        int m_oldAngle;
    }
}
