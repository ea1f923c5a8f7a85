/*
 * Holds the undo and redo stacks of RedoUndoCommand objects as static fields, so every part of the
 * program that uses them shares one history.
 */
using WelteTra.Modules.PropertyEffectModule;
using WelteTra.Modules.PropertyEffectModule.Models;
using WelteTra.Modules.PropertyEffectModule.Service;
using System.Collections.Generic;

namespace WelteTra.Modules.PropertyEffectModule.Service
{
    public class RedoUndoManager
    {
        public RedoUndoManager() { }

        /// <summary>
        /// Static, so creating a RedoUndoManager neither resets nor copies these stacks.
        /// </summary>
        public static Stack<RedoUndoCommand> UndoStack = new Stack<RedoUndoCommand>();
        public static Stack<RedoUndoCommand> RedoStack = new Stack<RedoUndoCommand>();

    }
}
