using System.Collections.Generic;
using MovieMaker.Bll.CoreServices;

namespace MovieMaker.StoryTimeline.Manage
{
    /// <summary>
    /// The timeline's undo/redo registry. A command is recorded after the engine has applied it;
    /// Undo and Redo send its reverse or its own actions to the main engine.
    /// </summary>
    public class CommandFactory
    {
        private static readonly CommandFactory instance = new CommandFactory();
        private readonly Stack<CommandModel> undoStack = new Stack<CommandModel>();
        private readonly Stack<CommandModel> redoStack = new Stack<CommandModel>();

        public static CommandFactory Instance
        {
            get { return instance; }
        }

        public bool CanUndo
        {
            get { return undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return redoStack.Count > 0; }
        }

        /// <summary>
        /// Records an applied step. A new step ends the redo history.
        /// </summary>
        public void AddCommand(CommandModel command)
        {
            undoStack.Push(command);
            redoStack.Clear();
        }

        /// <summary>
        /// Takes back the latest step and returns it, or null when there is none.
        /// </summary>
        public CommandModel Undo()
        {
            if (undoStack.Count == 0)
            {
                return null;
            }
            CommandModel command = undoStack.Pop();
            Send(command.JsonContentList.UndoContents);
            redoStack.Push(command);
            return command;
        }

        /// <summary>
        /// Applies again the latest step taken back and returns it, or null when there is none.
        /// </summary>
        public CommandModel Redo()
        {
            if (redoStack.Count == 0)
            {
                return null;
            }
            CommandModel command = redoStack.Pop();
            Send(command.JsonContentList);
            undoStack.Push(command);
            return command;
        }

        private static void Send(List<string> jsonContents)
        {
            foreach (var json in jsonContents)
            {
                MovieMakerClient.DefaultContext.SendCommand(json);
            }
        }
    }
}
