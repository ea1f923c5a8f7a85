namespace WelteTra.Modules.PropertyEffectModule.Models
{
    /* AngleChangedCommand */
    public class AngleChangedCommand : Service.RedoUndoCommand
    {
        ///Constructor
        public AngleChangedCommand(PropertyVM vm, int newValue, int oldValue)
        {
            m_mv = vm;
            m_newAngle = newValue;
            m_oldAngle = oldValue;
        }

        ///Command Execution 
        public void Execute()
        {
            // Execute always assigns the same stored angle, so running it again after an undo
            // reapplies that value.
            m_mv.Angle = m_newAngle;
        }

        ///Undo a Command
        public void Undo()
        {
            m_mv.Angle = 360 - m_newAngle;
        }

        PropertyVM m_mv;
        int m_newAngle;
        int m_oldAngle;
    }
}
