/*
 * Checks three pieces of timeline behaviour: where a transition between two adjacent clips begins
 * and how its in and out lengths split by mode, that a transition change merged into one command
 * undoes in reverse order, and how the picture area fits a 16:9 rectangle inside its host. The
 * transition tests build their clip layout through Layout and read track data back through
 * OptManager.OptData.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.StoryTimeline;
using MovieMaker.StoryTimeline.Manage;
using MovieMaker.StoryTimeline.TimeLine.Utils;
using MovieMaker.StoryTimeline.Unitity;
using Xunit;
using MovieMaker.Models.Model.EnumType;

namespace WelteTra.Tests
{
    public class TimelineTests
    {
        private static MaterialModel Transition()
        {
            // The single mix entry should be carried into the transition's Property dictionary,
            // which the mode test checks.
            return new MaterialModel { EffectName = "fade", EffectJson = new Dictionary<string, string> { { "mix", "0.5" } } };
        }

        /// <summary>
        /// Track0 holds c0, c1 and c2 end to end, with cuts at 100 and 200, and c2 is added before
        /// c1. Track1 holds one clip that spans all of them.
        /// </summary>
        private static OptManager Layout(out AddClipContent clipA, out AddClipContent clipB)
        {
            var logs = new OperationLog();
            logs._videos.Add(new AddClipContent { ID = "c0", TrackID = "Track0", Start = 0, End = 99 });
            clipA = new AddClipContent { ID = "c1", TrackID = "Track0", Start = 100, End = 199 };
            clipB = new AddClipContent { ID = "c2", TrackID = "Track0", Start = 200, End = 299 };
            logs._videos.Add(clipB);
            logs._videos.Add(clipA);
            logs._videos.Add(new AddClipContent { ID = "o1", TrackID = "Track1", Start = 0, End = 500 });
            return new OptManager(logs);
        }

        [Theory]
        [InlineData(TransitionType.PREFIX, 1.0, "25", "0")]
        [InlineData(TransitionType.OVERLAP, 1.0, "12", "13")]
        [InlineData(TransitionType.POSTFIX, 2.0, "0", "50")]
        public void TransitionSitsAroundTheCutByMode(TransitionType mode, double seconds, string expectedIn, string expectedOut)
        {
            var opt = Layout(out var clipA, out var clipB);

            var transition = TransitionUtil.CreateTransitionContent(clipA, clipB, mode, Transition(), seconds, opt.OptData);

            Assert.Equal(expectedIn, transition.In);
            Assert.Equal(expectedOut, transition.Out);
            // The transition starts In units before clipB's start at 200, so OVERLAP begins at 188
            // and POSTFIX at 200.
            Assert.Equal(200 - int.Parse(expectedIn), transition.BeginTime);
            // Places on Track0 by start, whatever the list order; Track1's clip does not count.
            Assert.Equal(1, transition.Index_A);
            Assert.Equal(2, transition.Index_B);
            Assert.Equal(("c1", "c2", "Track0"), (transition.ClipAID, transition.ClipBID, transition.TrackID_A));
            Assert.Equal(mode, transition.TransitionType);
            Assert.Equal("0.5", transition.Property["mix"]);
        }

        [Fact]
        public void TransitionChangeIsOneUndoStepThatReversesInOrder()
        {
            var opt = Layout(out var clipA, out var clipB);
            // The old and changed transitions differ in both mode and length, so the merged step
            // replaces one with a genuinely different one.
            var old = TransitionUtil.CreateTransitionContent(clipA, clipB, TransitionType.OVERLAP, Transition(), 1.0, opt.OptData);
            var changed = TransitionUtil.CreateTransitionContent(clipA, clipB, TransitionType.PREFIX, Transition(), 2.0, opt.OptData);
            var update = new TransitionUpdate();
            CommandModel delete = update.GetDeleteCommand(old);
            CommandModel add = update.GetAddCommand(changed);

            // As TransitionSetView records a change: the delete first, then the add.
            var step = new CommandModel();
            step.Add(delete.JsonContentList);
            step.Add(add.JsonContentList);

            // Redo runs the contents in recorded order: the delete, then the add.
            Assert.Equal(delete.JsonContentList.Concat(add.JsonContentList), step.JsonContentList);
            // Undo must reverse that order, with the add's undo contents before the delete's, so
            // the new transition is taken back before the old one returns.
            Assert.Equal(add.JsonContentList.UndoContents.Concat(delete.JsonContentList.UndoContents), step.JsonContentList.UndoContents);
        }

        [Theory]
        [InlineData(1000, 450, 100, 0, 800, 450)]
        [InlineData(800, 600, 0, 75, 800, 450)]
        public void PictureAreaKeepsSixteenByNineCentred(int hostWidth, int hostHeight, int x, int y, int width, int height)
        {
            // A wide host keeps full height: 450 × 16 / 9 = 800 wide, centred at (1000 − 800) / 2
            // = 100. A tall host keeps full width: 800 × 9 / 16 = 450 high, centred at (600 − 450)
            // / 2 = 75.
            Assert.Equal(new Rectangle(x, y, width, height), WindowCalculation.GetControlBounds(new Rectangle(0, 0, hostWidth, hostHeight)));
        }
    }
}
