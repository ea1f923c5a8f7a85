/*
 * Checks model classes that the timeline and project files rely on: laying clips out per track,
 * category counts and selection, operation logs and their deep clone, a project round trip through
 * Json.NET with template stages read from it, and rotate/flip state matching. The project-file
 * test writes a real temp file, and a TemplateModel reads it back through its ProjectFile path. It
 * deletes the file in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.Templates;
using MovieMaker.Models.PropertyEffects;
using Newtonsoft.Json;
using Xunit;

namespace WelteTra.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void SynchronousDataLaysClipsOutPerTrack()
        {
            // In and Out are strings, and SynchronousData derives each clip's Start and End from
            // them. The 500 set here is expected to be overwritten.
            var list = new ClipContentList
            {
                new AddClipContent { TrackID = "Track0", In = "0", Out = "74", Start = 500 },
                new AddClipContent { TrackID = "AudioTrack0", In = "10", Out = "20" },
                new AddClipContent { TrackID = "Track0", In = "5", Out = "54" },
                new AddMultClipContent.SubClip { TrackID = "Track0", In = "0", Out = "49", TrackIn = "75", TrackOut = "124" }
            };

            // Traced expectations: the first Track0 clip runs 0..74, so End = Start + (Out - In).
            // The audio track starts its own run at 0, giving 0 + 10 = 10. The next Track0 clip
            // starts at 75, giving 75 + 49 = 124. The subclip takes its TrackIn/TrackOut, 75..124.
            list.SynchronousData();

            Assert.Equal(new[] { 0, 0, 75, 75 }, list.Select(c => c.Start));
            Assert.Equal(new[] { 74, 10, 124, 124 }, list.Select(c => c.End));
        }

        [Fact]
        public void CategoryCountFollowsItsTiles()
        {
            // The import tile is counted with the others, but SelectedAll must skip it.
            var import = new MaterialModelProxy(new MaterialModel()) { IsImport = true };
            var video = new MaterialModelProxy(new MaterialModel { ID = "v" });
            var category = new MaterialModelCategory { CategoryName = "Videos" };
            category.ItemsInfo.Add(import);
            category.ItemsInfo.Add(video);
            var changed = new List<string>();
            category.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Setting any value, here -1, makes Count recount its tiles. The result is 2, and
            // exactly one Count change is raised.
            category.Count = -1;

            Assert.Equal(2, category.Count);
            Assert.Equal(new[] { "Count" }, changed);
            // Items must be the same collection as ItemsInfo, not a copy.
            Assert.Same(category.ItemsInfo, category.Items);
            Assert.Equal("Videos", category.ToString());

            category.SelectedAll();
            Assert.False(import.IsSelected);
            Assert.True(video.IsSelected);
            category.UnSelectedAll();
            Assert.False(video.IsSelected);
        }

        [Fact]
        public void OperationLogsAddPlainLogsAndCloneApart()
        {
            var project = new ProjectManagementModel();
            var plain = new OperationLog();
            var clip = new AddClipContent { ID = "c1" };
            plain._videos.Add(clip);
            // Both a plain OperationLog and the nested ProjectManagementModel.OperationLog go into
            // _OperationLogs. The nested one must stay the very instance that was added.
            var nested = new ProjectManagementModel.OperationLog();

            project._OperationLogs.Add(plain);
            project._OperationLogs.Add(nested);

            Assert.Same(clip, project._OperationLogs[0]._videos.Single());
            Assert.Same(nested, project._OperationLogs[1]);

            // Clone is deep. Clearing the copy's clip list and adding a log to the copy leave the
            // original untouched, and the Id is kept. A new project gets a different Id.
            var copy = (ProjectManagementModel)project.Clone();
            copy._OperationLogs[0]._videos.Clear();
            copy._OperationLogs.Add(new OperationLog());
            Assert.Single(project._OperationLogs[0]._videos);
            Assert.Equal(2, project._OperationLogs.Count);
            Assert.Equal(project.Id, copy.Id);
            Assert.NotEqual(project.Id, new ProjectManagementModel().Id);
        }

        [Fact]
        public void ProjectFileKeepsCompositeClipsAndTemplateStagesComeFromThem()
        {
            var project = new ProjectManagementModel();
            var log = new OperationLog();
            var multi = new AddMultClipContent { ID = "m", In = "0", Out = "124" };
            multi.SubClips.Add(new AddMultClipContent.SubClip { ID = "Clip0", TrackID = "Track0", In = "0", Out = "74" });
            multi.SubClips.Add(new AddMultClipContent.SubClip { ID = "Text0", TrackID = "Track1", In = "0", Out = "74" });
            multi.SubClips.Add(new AddMultClipContent.SubClip { ID = "Clip1", TrackID = "Track0", In = "0", Out = "1524" });
            log._videos.Add(multi);
            log._videos.Add(new AlertClip { ID = "a", IndexOld = 3 });
            project._OperationLogs.Add(log);
            string file = Path.Combine(Path.GetTempPath(), "ModelsTests_" + System.Guid.NewGuid().ToString("N") + ".json");
            // Serialized with no settings passed. Reading back must still give AddMultClipContent
            // and AlertClip with their own fields, such as IndexOld.
            File.WriteAllText(file, JsonConvert.SerializeObject(project));
            try
            {
                var read = JsonConvert.DeserializeObject<ProjectManagementModel>(File.ReadAllText(file));
                Assert.IsType<AddMultClipContent>(read._OperationLogs[0]._videos[0]);
                Assert.Equal(3, ((AlertClip)read._OperationLogs[0]._videos[1]).IndexOld);

                // Setting ProjectFile is enough for Stages to be read from that file.
                var template = new TemplateModel { ProjectFile = file };
                var clips = template.Stages.Single().Clips;
                // Only Clip0 and Clip1 become stage clips. Text0, on Track1, is left out.
                Assert.Equal(new[] { "Clip0", "Clip1" }, clips.Select(c => c.ID));
                // Out 74 at 25 fps is 2.96 s, shown as 00:02, and 1524 is 60.96 s, shown as 01:00,
                // so part seconds are dropped.
                Assert.Equal(new[] { "00:02", "01:00" }, clips.Select(c => c.Time));
                // A clip with no HTML gets an empty string, not null.
                Assert.Equal("", clips[0].Html);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RotateAndFlipStatesMatchTheirFilters()
        {
            var center = new MyPoint(0, 0, "C");
            var state = RotateFlipStateManager.GetOrgState();
            // Match yields filter entries for a state. The first entry gives the angle and the
            // flip flags as integers.
            var first = RotateFlipStateManager.Match(state).First();
            Assert.Equal(new[] { 0, 0, 0 }, new[] { first.Angle, first.FlipH, first.FlipV });

            RotateFlipStateManager.RotateUnWishClock(center, 90, state);
            Assert.Equal(90, RotateFlipStateManager.Match(state).First().Angle);
            // 90 and then 270 make a full turn, which must equal the original state again.
            RotateFlipStateManager.RotateUnWishClock(center, 270, state);
            Assert.Equal(RotateFlipStateManager.GetOrgState(), state);

            RotateFlipStateManager.AddFlipH(state);
            first = RotateFlipStateManager.Match(state).First();
            Assert.Equal(new[] { 0, 1, 0 }, new[] { first.Angle, first.FlipH, first.FlipV });
            // Flipping horizontally and then vertically equals a 180-degree turn with no flip, and
            // Match must report it that way.
            RotateFlipStateManager.AddFlipV(state);
            first = RotateFlipStateManager.Match(state).First();
            Assert.Equal(new[] { 180, 0, 0 }, new[] { first.Angle, first.FlipH, first.FlipV });
            // Removing both flips returns the original state, so each Sub call undoes its Add.
            RotateFlipStateManager.SubFlipH(state);
            RotateFlipStateManager.SubFlipV(state);
            Assert.Equal(RotateFlipStateManager.GetOrgState(), state);
        }
    }
}
