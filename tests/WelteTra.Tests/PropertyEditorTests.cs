using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Communication;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using Newtonsoft.Json.Linq;
using WelteTra.Modules.PropertyEffectModule;
using WelteTra.Modules.PropertyEffectModule.Service;
using Xunit;

namespace WelteTra.Tests
{
    /// <summary>
    /// The clip property editor as the shell builds it for a selected video or picture clip:
    /// each change goes to the main engine and is one undo step.
    /// </summary>
    public class PropertyEditorTests
    {
        private static PropertyVM Editor(string clipId, out AddClipContent clip)
        {
            if (MovieMakerClient.DefaultContext.IsClosed)
            {
                EngineHost.Start();
            }
            RedoUndoManager.UndoStack.Clear();
            clip = new AddClipContent { ID = clipId, TrackID = "Track0", Index = 0, RawModel = new MaterialModel { Width = 1920, Height = 1080 } };
            return new PropertyVM(clip);
        }

        /// <summary>The filters the engine holds, as (id, title).</summary>
        private static List<(string Id, string Title)> Held()
        {
            var xml = XDocument.Load(MovieMakerClient.DefaultContext.GetMeltXmlPath(""));
            return xml.Descendants("filter")
                .Select(f => ((string)f.Attribute("id"), f.Elements("property").Where(p => (string)p.Attribute("name") == "Title").Select(p => p.Value).FirstOrDefault()))
                .ToList();
        }

        private static string[] HeldOf(string clipId)
        {
            return Held().Select(f => f.Id).Where(id => id.StartsWith(clipId + "_")).OrderBy(id => id).ToArray();
        }

        /// <summary>The clip's filters the engine holds, as the content each was last sent with.</summary>
        private static IEnumerable<JObject> Contents(string clipId)
        {
            return XDocument.Load(MovieMakerClient.DefaultContext.GetMeltXmlPath("")).Descendants("filter")
                .Where(f => ((string)f.Attribute("id")).StartsWith(clipId + "_"))
                .Select(f => JObject.Parse(f.Elements("property").Single(p => (string)p.Attribute("name") == "content").Value));
        }

        /// <summary>The clip's filters the engine holds, as the first property each was sent with.</summary>
        private static string[] Sent(string clipId)
        {
            return Contents(clipId).Select(c => (JProperty)c["Property"].First).Select(p => p.Name + "=" + p.Value).ToArray();
        }

        [Fact]
        public void EachChangeReachesTheEngineAndUndoReversesTheLastStep()
        {
            var vm = Editor("pe1", out _);
            Assert.False(vm.CmdUndo.CanExecute(null));

            vm.CmdFlipH.Execute(null);
            var flipped = HeldOf("pe1");
            Assert.Single(flipped);
            vm.CmdClockWise.Execute(null);
            Assert.Equal(2, HeldOf("pe1").Length);
            vm.CVal = 50;
            vm.DoBsc();
            PanelsTests.WaitFor(() => HeldOf("pe1").Length == 3);
            Assert.True(vm.CmdUndo.CanExecute(null));

            vm.CmdUndo.Execute(null);
            Assert.Equal(0, vm.CVal);
            Assert.Equal(2, HeldOf("pe1").Length);
            vm.CmdUndo.Execute(null);
            Assert.Equal(flipped, HeldOf("pe1"));
            vm.CmdUndo.Execute(null);
            Assert.Empty(HeldOf("pe1"));
            Assert.False(vm.FlipH);
            Assert.False(vm.CmdUndo.CanExecute(null));
        }

        [Fact]
        public void UndoingASliderStepRestoresTheValueSentBeforeIt()
        {
            var vm = Editor("pe2", out var clip);
            // The saturation of the clip's basic filter as the engine holds it.
            System.Func<string> saturation = () => (string)Contents("pe2").SingleOrDefault()?["Property"]["av.saturation"];
            vm.SVal = -50;
            vm.DoBsc();
            PanelsTests.WaitFor(() => saturation() != null);
            var before = saturation();
            vm.SVal = 50;
            vm.DoBsc();
            PanelsTests.WaitFor(() => !Equals(saturation(), before));

            vm.CmdUndo.Execute(null);
            Assert.Equal(-50, vm.SVal);
            Assert.Equal(before, saturation());
            Assert.Equal(new[] { clip.AttributeInfo.FilterBsc.ID }, HeldOf("pe2"));
        }

        /// <summary>
        /// A slider drag as PropertyEditMainView runs it: its moves are sent unrecorded, and at its end
        /// the start is put back unrecorded and the end set recorded, so one undo takes it all back.
        /// </summary>
        [Fact]
        public void ASliderDragIsOneUndoStep()
        {
            var vm = Editor("pe4", out _);
            vm.RecordStep = false;
            foreach (var position in new[] { 10f, 20f, 30f })
            {
                vm.CVal = position;
                vm.DoBsc();
            }
            vm.CVal = 0;
            vm.RecordStep = true;
            vm.CVal = 30;
            vm.DoBsc();
            PanelsTests.WaitFor(() => HeldOf("pe4").Length == 1);

            vm.CmdUndo.Execute(null);
            Assert.Equal(0, vm.CVal);
            Assert.Empty(HeldOf("pe4"));
            Assert.False(vm.CmdUndo.CanExecute(null));
        }

        /// <summary>
        /// Flip V mirrors top to bottom, set alone or with Flip H set and taken off again around it;
        /// both flips together are a half turn alone, and Flip V turned half round is a Flip H.
        /// </summary>
        [Fact]
        public void FlipVMirrorsTopToBottom()
        {
            var vm = Editor("pe5", out _);
            vm.CmdFlipV.Execute(null);
            Assert.Equal(new[] { "avfilter.vflip=1" }, Sent("pe5"));
            vm.CmdFlipV.Execute(null);

            vm.CmdFlipH.Execute(null);
            vm.CmdFlipV.Execute(null);
            Assert.Equal(new[] { "transition.fix_rotate_x=180" }, Sent("pe5"));
            vm.CmdFlipH.Execute(null);
            Assert.Equal(new[] { "avfilter.vflip=1" }, Sent("pe5"));

            vm.CmdClockWise.Execute(null);
            vm.CmdClockWise.Execute(null);
            Assert.Equal(new[] { "avfilter.hflip=1" }, Sent("pe5"));
        }

        [Fact]
        public void AfterResetFlipHMirrorsAgain()
        {
            var vm = Editor("pe6", out _);
            vm.CmdFlipH.Execute(null);
            vm.CmdReset.Execute(null);
            Assert.Empty(Sent("pe6"));

            vm.CmdFlipH.Execute(null);
            Assert.Equal(new[] { "avfilter.hflip=1" }, Sent("pe6"));
        }

        [Fact]
        public void ReplacedAndDeletedLutLeavesNoLutFilterAndUndoBringsItBack()
        {
            var vm = Editor("pe3", out _);
            vm.AddLut(new KeyValuePair<string, string>("warm", "warm.cube"));
            vm.AddLut(new KeyValuePair<string, string>("cold", "cold.cube"));
            vm.SelectedLUT = "warm";
            vm.SelectedLUT = "cold";
            Assert.Single(Held(), f => f.Title == "avfilter.lut3d");

            vm.CmdDelLUT.Execute(null);
            Assert.DoesNotContain(Held(), f => f.Title == "avfilter.lut3d");

            vm.CmdUndo.Execute(null);
            Assert.Equal("cold", vm.SelectedLUT);
            Assert.Single(Held(), f => f.Title == "avfilter.lut3d");
        }
    }
}
