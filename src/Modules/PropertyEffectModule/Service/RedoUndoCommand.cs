namespace WelteTra.Modules.PropertyEffectModule.Service
{
    /// <summary>
    /// One step of the property editor's undo history (RedoUndoManager's stacks): Execute applies
    /// the change, Undo takes it back.
    /// </summary>
    public interface RedoUndoCommand
    {
        void Execute();

        void Undo();
    }
}
