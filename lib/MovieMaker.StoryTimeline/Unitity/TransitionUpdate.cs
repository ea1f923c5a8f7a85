using MovieMaker.Bll.Factoty;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.StoryTimeline.Manage;

namespace MovieMaker.StoryTimeline.Unitity
{
    /// <summary>
    /// Builds the undo steps of a transition change. Each command keeps the engine JSON of the
    /// transition as it is at the call, so later changes to the object do not alter the record.
    /// </summary>
    public class TransitionUpdate
    {
        /// <summary>
        /// Removing the transition; taken back by adding it again.
        /// </summary>
        public CommandModel GetDeleteCommand(AddTransitionContent transition)
        {
            var command = new CommandModel();
            command.JsonContentList.Add(CommandBuilder.BuildCommand(MovieCommand.remove_transition, transition));
            command.JsonContentList.UndoContents.Add(CommandBuilder.BuildCommand(MovieCommand.add_transition, transition));
            return command;
        }

        /// <summary>
        /// Adding the transition; taken back by removing it.
        /// </summary>
        public CommandModel GetAddCommand(AddTransitionContent transition)
        {
            var command = new CommandModel();
            command.JsonContentList.Add(CommandBuilder.BuildCommand(MovieCommand.add_transition, transition));
            command.JsonContentList.UndoContents.Add(CommandBuilder.BuildCommand(MovieCommand.remove_transition, transition));
            return command;
        }
    }
}
