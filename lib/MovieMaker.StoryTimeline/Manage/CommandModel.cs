using System.Collections.Generic;

namespace MovieMaker.StoryTimeline.Manage
{
    /// <summary>
    /// One undo/redo step: the engine JSON actions that were applied, in order, together with the
    /// actions that take them back.
    /// </summary>
    public class CommandModel
    {
        public CommandModel()
        {
            JsonContentList = new CommandContentList();
        }

        public CommandContentList JsonContentList { get; }

        /// <summary>
        /// Appends another command's actions after this one's. Taking the whole step back runs the
        /// appended part's undo actions first.
        /// </summary>
        public void Add(CommandContentList jsonContents)
        {
            JsonContentList.AddRange(jsonContents);
            JsonContentList.UndoContents.InsertRange(0, jsonContents.UndoContents);
        }
    }

    /// <summary>
    /// The engine JSON actions of a command, in the order they were applied. UndoContents holds
    /// the actions that reverse them, in the order they have to run.
    /// </summary>
    public class CommandContentList : List<string>
    {
        public List<string> UndoContents { get; } = new List<string>();
    }
}
