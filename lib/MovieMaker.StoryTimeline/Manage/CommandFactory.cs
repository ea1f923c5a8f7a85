using System.Collections.Generic;

namespace MovieMaker.StoryTimeline.Manage
{
    /// <summary>
    /// The timeline's undo registry: each command is recorded after the engine has applied it.
    /// </summary>
    public class CommandFactory
    {
        private static readonly CommandFactory instance = new CommandFactory();
        private readonly Stack<CommandModel> undoStack = new Stack<CommandModel>();

        public static CommandFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Records an applied step.
        /// </summary>
        public void AddCommand(CommandModel command)
        {
            undoStack.Push(command);
        }
    }
}
