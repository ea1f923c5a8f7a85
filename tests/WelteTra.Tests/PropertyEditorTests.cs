using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Communication;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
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

        /// <summary>DoBsc hands the sliders to its queue, which sends a moment later.</summary>
        private static void Until(System.Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 2000)
            {
                Thread.Sleep(5);
            }
            Assert.True(condition());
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
            Until(() => HeldOf("pe1").Length == 3);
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
            // The clip keeps the basic filter as it last told the engine.
            System.Func<object> saturation = () => clip.AttributeInfo.FilterBsc?.Property["av.saturation"];
            vm.SVal = -50;
            vm.DoBsc();
            Until(() => saturation() != null);
            var before = saturation();
            vm.SVal = 50;
            vm.DoBsc();
            Until(() => !Equals(saturation(), before));

            vm.CmdUndo.Execute(null);
            Assert.Equal(-50, vm.SVal);
            Assert.Equal(before, saturation());
            Assert.Equal(new[] { clip.AttributeInfo.FilterBsc.ID }, HeldOf("pe2"));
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
