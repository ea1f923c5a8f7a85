/*
 * Timeline jobs are tested as the UI drives them, through view models and messenger messages,
 * against the main engine. Each test starts from a new engine project with four tracks and a
 * TimeLineModel over that engine, and reads the timeline's operation log. Helpers wrap materials
 * in a one-category panel, run a panel's Add command, select a timeline item by title, and read
 * filter or transition ids from the engine's MLT XML. Each test compares the log's clips, effects
 * and transitions with what the engine holds and with the player's total frame count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Communication;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.StoryTimeline.TimeLine;
using MVVMLight.Messaging;
using WelteTra.Modules.EffectModule.ViewModels;
using WelteTra.Modules.MediaModule.ViewModels;
using WelteTra.Modules.PanAndZoomModule.ViewModels;
using WelteTra.Modules.TransitionModule.ViewModels;
using Xunit;

namespace WelteTra.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor and Dispose run around every
    /// test; the engine itself stays running between tests.
    /// </summary>
    public class TimelineJobsTests : IDisposable
    {
        private readonly MovieMakerClient _Engine = MovieMakerClient.DefaultContext;
        private readonly TimeLineModel _Timeline;
        /// <summary>
        /// The timeline's operation log: its _videos, _Audios and _transitions lists are what the
        /// tests compare with the engine.
        /// </summary>
        private readonly OperationLog _Logs;

        /// <summary>As at start: the engine runs, a new project is open, the player has laid out its tracks.</summary>
        public TimelineJobsTests()
        {
            // Started only when closed, so the engine process is reused across tests instead of
            // started again each time.
            if (_Engine.IsClosed)
            {
                EngineHost.Start();
            }
            // Asserted so that a project that cannot be created fails here rather than in some
            // later, less clear check.
            Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().First()));
            // Row order matters to drop positions: row 0 is Track0, row 1 AudioTrack0, row 2
            // AudioTrack1, row 3 Track1; only Track0 is passed true.
            foreach (var track in new[] { new AddTrackContent(TrackType.Video, "Track0", true), new AddTrackContent(TrackType.Audio, "AudioTrack0", false),
                new AddTrackContent(TrackType.Audio, "AudioTrack1", false), new AddTrackContent(TrackType.Video, "Track1", false) })
            {
                _Engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_ADD_TRACK, track));
            }
            _Timeline = new TimeLineModel(_Engine);
            _Logs = _Timeline.OptManager.OptData.Logs;
        }

        public void Dispose()
        {
            // Without this, the timeline of a finished test would still receive messages sent by
            // later tests.
            Messenger.Default.Unregister(_Timeline);
        }

        /// <summary>
        /// Each material is wrapped in a proxy under a category named "All", the shape the panels'
        /// CurrentSelected expects.
        /// </summary>
        private static MaterialModelCategory Panel(params MaterialModel[] materials)
        {
            var category = new MaterialModelCategory { CategoryName = "All" };
            foreach (var material in materials)
            {
                category.ItemsInfo.Add(new MaterialModelProxy(material));
            }
            return category;
        }

        /// <summary>A transition as the bundled "Dissolve" is loaded, with its effect.json.</summary>
        private static MaterialModel Fade()
        {
            return new MaterialModel { DisplayName = "Fade", EffectName = "luma", _Type = MaterialType.Transition, EffectJson = new Dictionary<string, string> { { "name", "luma" }, { "softness", "0" } } };
        }

        /// <summary>
        /// FpsLength is 1, yet the tests expect each picture clip to span 125 frames (0 to 124), so
        /// the add path sets a picture's length itself.
        /// </summary>
        private static MaterialModel Picture(string id)
        {
            return new MaterialModel { ID = id, DisplayName = id, Category = MediaType.Pictures, _Type = MaterialType.Image, FpsLength = 1, SourceFileAddress = id + ".png" };
        }

        /// <summary>The user adds the selected media of the media panel.</summary>
        private void AddMedia(params MaterialModel[] materials)
        {
            // The view model is built with null and given the panel directly; every tile is
            // selected so CmdAdd adds them all in one step.
            var media = new MediaMainWindowVM(null) { CurrentSelected = Panel(materials) };
            foreach (var item in media.CurrentSelected.ItemsInfo)
            {
                item.IsSelected = true;
            }
            media.CmdAdd.Execute(null);
            Assert.All(media.CurrentSelected.ItemsInfo, item => Assert.True(item.IsAdded));
            // Unregistered so this panel does not react to messages from later steps or tests.
            Messenger.Default.Unregister(media);
        }

        /// <summary>
        /// The panel's selection becomes a one-item category, and CmdAdd gets that item as its
        /// parameter, as effect, pan-and-zoom and transition panels expect.
        /// </summary>
        private static void Add<T>(T panel, MaterialModel material) where T : WelteTra.Modules.ModulesBase
        {
            panel.CurrentSelected = Panel(material);
            panel.CmdAdd.Execute(panel.CurrentSelected.ItemsInfo[0]);
        }

        private void Select(string title)
        {
            // First throws when no timeline item has the title, which fails the test at the step
            // that went wrong.
            _Timeline.Select(_Timeline.Items.First(i => i.Title == title));
        }

        private IEnumerable<string> EngineIds(string element)
        {
            // Ids come from the engine's saved MLT XML in document order, so the tests can compare
            // them with the log's order.
            return XDocument.Load(_Engine.GetMeltXmlPath(null)).Root.Descendants(element).Select(e => (string)e.Attribute("id"));
        }

        [Fact]
        public void AddedMediaGoesToTheEndOfItsTrackAndIntoTheEngine()
        {
            var music = new MaterialModel { ID = "song", DisplayName = "song", Category = MediaType.Music, _Type = MaterialType.Video, FpsLength = 400, SourceFileAddress = "song.mp3" };
            AddMedia(Picture("a"), music, Picture("b"));
            AddMedia(Picture("c"));

            // Pictures follow each other on Track0: a at 0, b at 125, and c, added in a second
            // step, after b at 250.
            Assert.Equal(new[] { ("a", 0, 124), ("b", 125, 249), ("c", 250, 374) }, _Logs._videos.Select(c => (c.Title, c.Start, c.End)));
            Assert.All(_Logs._videos, c => Assert.Equal("Track0", c.TrackID));
            Assert.Equal(("AudioTrack0", 0, 399), (_Logs._Audios.Single().ClipData.TrackID, _Logs._Audios[0].ClipData.Start, _Logs._Audios[0].ClipData.End));
            // The 400-frame music is longer than the 375 frames of pictures, so the movie is 400
            // frames.
            Assert.Equal(400, new PlayManager(_Engine, 0, 800, 450, null).TotalFrameNo);
            Assert.True(ProjectManagerImpl.Instance.Changed);
            Assert.Equal(4, _Timeline.Items.Count);
        }

        /// <summary>Files dropped from the desktop: the drop row's track when it is of their kind, at the drop time when that is free.</summary>
        [Fact]
        public void DroppedFilesGoToTheDropTrackAndTime()
        {
            var music = new MaterialModel { ID = "song", DisplayName = "song", Category = MediaType.Music, _Type = MaterialType.Video, FpsLength = 100, SourceFileAddress = "song.mp3" };
            // 2.5 track heights lands mid-way down row 2, which is AudioTrack1 in the
            // constructor's order.
            double secondMusicRow = 2.5 * TimeLineModel.TrackHeight;
            // The music, dropped at x 500, starts at frame 250, so this drop maps 2 pixels to a
            // frame; pictures at x 100 start at 50.
            Messenger.Default.Send(Tuple.Create(new List<MaterialModel> { music }, new System.Windows.Point(500, secondMusicRow)), MessageTokenType.ImportMaterialToTimeLine);
            Messenger.Default.Send(Tuple.Create(new List<MaterialModel> { Picture("a"), Picture("b") }, new System.Windows.Point(100, secondMusicRow)), MessageTokenType.ImportMaterialToTimeLine);
            // c, dropped at time 0 on Track0's row, starts at 300: the 50 frames before a are too
            // short for a 125-frame picture, so it goes after b (175 + 125).
            Messenger.Default.Send(Tuple.Create(new List<MaterialModel> { Picture("c") }, new System.Windows.Point(0, 0)), MessageTokenType.ImportMaterialToTimeLine);

            Assert.Equal(("AudioTrack1", 250, 349), (_Logs._Audios.Single().ClipData.TrackID, _Logs._Audios[0].ClipData.Start, _Logs._Audios[0].ClipData.End));
            // The pictures dropped on a music row go to Track0, since that row is not of their
            // kind.
            Assert.Equal(new[] { ("a", 50), ("b", 175), ("c", 300) }, _Logs._videos.Select(c => (c.Title, c.Start)));
            Assert.All(_Logs._videos, c => Assert.Equal("Track0", c.TrackID));
            // c ends at 424, later than the music's 349, so the movie is 425 frames.
            Assert.Equal(425, new PlayManager(_Engine, 0, 800, 450, null).TotalFrameNo);
        }

        [Fact]
        public void EffectTransitionAndPanZoomReachTheSelectedClipAndTheEngine()
        {
            AddMedia(Picture("a"), Picture("b"));
            var effects = new EffectMainWindowVM();
            Select("a");
            Assert.True(effects.IsTimeLineSelected);

            Add(effects, new MaterialModel { DisplayName = "Blur", EffectName = "boxblur", _Type = MaterialType.Filters, EffectJson = new Dictionary<string, string> { { "hori", "4" } } });
            var effect = _Logs._videos[0].EffectIds.Single();
            Assert.Equal(("boxblur", "4"), (effect.Title, (string)effect.Property["hori"]));

            Add(new PanAndZoomVM(), new MaterialModel { DisplayName = "Zoom in", EffectName = "affine", _Type = MaterialType.PanAndZoom });
            var zoomIn = _Logs._videos[0].EffectIds.Last();
            // The second pan-and-zoom replaces the first: the log and the engine both keep only
            // Blur and Zoom out.
            Add(new PanAndZoomVM(), new MaterialModel { DisplayName = "Zoom out", EffectName = "affine", _Type = MaterialType.PanAndZoom });
            var zoomOut = _Logs._videos[0].EffectIds.Last();
            Assert.Equal(new[] { effect.ID, zoomOut.ID }, _Logs._videos[0].EffectIds.Select(f => f.ID));
            Assert.Equal(new[] { effect.ID, zoomOut.ID }, EngineIds("filter"));

            Add(new TranMainWindowVM(), Fade());
            var transition = _Logs._transitions.Single();
            // The fade joins a to b over 25 frames, 113 to 138, across their cut at frame 125.
            Assert.Equal((_Logs._videos[0].ID, _Logs._videos[1].ID, 113, 138), (transition.ClipAID, transition.ClipBID, transition.BeginTime, transition.EndTime));
            Assert.Equal(new[] { transition.ID }, EngineIds("transition"));
            Assert.Same(transition, _Timeline.SelectedItem.ContentData);
            // Adding the transition selects it on the timeline, so the effects panel no longer
            // sees a selected clip.
            Assert.False(effects.IsTimeLineSelected);
            Messenger.Default.Unregister(effects);
        }

        /// <summary>
        /// The transition settings ask for a new duration as TransitionSetView does: one longer than
        /// a clip is refused through the callback; a taken change reaches the engine under the same ID.
        /// </summary>
        [Fact]
        public void TransitionSettingsAreRefusedWhenLongerThanAClip()
        {
            // The video is only 30 frames long, which is what makes the 1.5 s duration too long
            // and 1.0 s acceptable.
            AddMedia(Picture("a"), new MaterialModel { ID = "v", DisplayName = "v", Category = MediaType.Videos, _Type = MaterialType.Video, FpsLength = 30, SourceFileAddress = "v.mp4" });
            Select("a");
            Add(new TranMainWindowVM(), Fade());
            var added = _Logs._transitions.Single();
            var answers = new List<bool>();
            Action<bool, TransitionType, double> callback = (ok, mode, seconds) => answers.Add(ok);

            foreach (double seconds in new[] { 1.5, 1.0 })
            {
                var setting = new AddTransitionContent { ID = added.ID, ClipAID = added.ClipAID, ClipBID = added.ClipBID, Duration = seconds, TransitionType = TransitionType.PREFIX };
                Messenger.Default.Send(Tuple.Create(setting, callback), MessageTokenType.TRAN_UpdateTransitionParam);
            }
            var changed = new AddTransitionContent { ID = added.ID, Duration = 1.0, TransitionType = TransitionType.PREFIX, In = "25", Out = "0" };
            // The finished step carries the added transition and its changed settings; the engine
            // must keep the same ID and hold PREFIX as its type.
            Messenger.Default.Send(Tuple.Create(added, changed), MessageTokenType.TRAN_FinishedStep_2);

            Assert.Equal(new[] { false, true }, answers);
            var inEngine = XDocument.Load(_Engine.GetMeltXmlPath(null)).Root.Descendants("transition").Single();
            Assert.Equal((added.ID, "PREFIX"), ((string)inEngine.Attribute("id"), inEngine.Elements("property").Single(p => (string)p.Attribute("name") == "TransitionType").Value));
        }

        /// <summary>The music settings shorten the clip, set its fades and volume, and take a fade off again.</summary>
        [Fact]
        public void MusicSettingsChangeTheClipAndItsFiltersInTheEngine()
        {
            AddMedia(new MaterialModel { ID = "song", DisplayName = "song", Category = MediaType.Music, _Type = MaterialType.Video, FpsLength = 1000, SourceFileAddress = "song.mp3" });
            var audio = _Logs._Audios.Single();

            // Out is 500, the fade-in covers 0 to 50, and the fade-out starts at 374, one before
            // the 375 passed, running to 500.
            _Timeline.ApplyMusicSettings(audio, 500, 50, 375, new VolumeProperty { Gain = "0.8" });
            var fadeIn = audio.Effects.Single(f => f.Title == "volumefadein");
            // The movie ends on the clip's new last frame, so TotalFrameNo minus one equals 500.
            Assert.Equal(("500", 500), (audio.ClipData.Out, new PlayManager(_Engine, 0, 800, 450, null).TotalFrameNo - 1));
            Assert.Equal(new[] { ("volumefadein", "0", "50"), ("volumefadeout", "374", "500"), ("volume", "0", "500") }, audio.Effects.Select(f => (f.Title, f.In, f.Out)));
            Assert.Equal("0.8", audio.Effects[2].Property["gain"]);

            // 2000 is past the song's 1000 frames, so Out is held at 999; a fade-in of 0 and a
            // fade-out start at 2000 take both fades off, leaving only volume.
            _Timeline.ApplyMusicSettings(audio, 2000, 0, 2000, new VolumeProperty { Gain = "1" });
            Assert.Equal("999", audio.ClipData.Out);
            Assert.Equal("volume", audio.Effects.Single().Title);
            // The engine must hold only the log's filters, with the removed fade-in's filter gone
            // from it too.
            Assert.Equal(audio.Effects.Select(f => f.ID), EngineIds("filter"));
            Assert.DoesNotContain(fadeIn.ID, EngineIds("filter"));
        }

        [Fact]
        public void TransitionWithoutANextClipOrWithoutSelectionChangesNothing()
        {
            AddMedia(Picture("a"), Picture("b"));
            // Cleared so the final check shows that neither of the two refused attempts marked the
            // project changed.
            ProjectManagerImpl.Instance.Changed = false;
            var fade = Fade();

            // b is the last clip, so a transition after it has no clip to lead into.
            Select("b");
            Add(new TranMainWindowVM(), fade);
            _Timeline.Select(null);
            Add(new TranMainWindowVM(), fade);

            Assert.Empty(_Logs._transitions);
            Assert.Empty(EngineIds("transition"));
            Assert.False(ProjectManagerImpl.Instance.Changed);
        }

        /// <summary>Pictures imported into the media panel and added with Add are the tiles marked as added; the import tile is not.</summary>
        [Fact]
        public void ImportedMediaAreMarkedWhenAdded()
        {
            // A fresh temporary folder receives two copies of a bundled thumbnail picture,
            // imported into the panel's current category.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var media = new MediaMainWindowVM(null);
            media.LoadData();
            foreach (string name in new[] { "a.png", "b.png" })
            {
                File.Copy(Path.Combine(PathUtils.AppPath, @"Configs\Templates\EffectNew\Basic\Blur\thumb.png"), Path.Combine(dir, name));
                media.AddMaterialModel(FileOpration.GetModelByFileImport(Path.Combine(dir, name), new ThumbManager(), 0), media.CurrentSelected);
            }
            // The first three tiles are the import tile and the two pictures; only the non-import
            // tiles are selected.
            var tiles = media.CurrentSelected.ItemsInfo.Take(3).ToList();
            tiles.ForEach(t => t.IsSelected = !t.IsImport);
            media.CmdAdd.Execute(null);

            // b comes before a, so the panel lists the later import first and adds in that order.
            Assert.Equal(new[] { "b", "a" }, _Logs._videos.Select(c => c.Title));
            Assert.Equal(new[] { false, true, true }, tiles.Select(t => t.IsAdded));
            Messenger.Default.Unregister(media);
            Directory.Delete(dir, true);
        }

        /// <summary>An online item not downloaded yet has no file: dragged onto the timeline, it stays off it.</summary>
        [Fact]
        public void MaterialWithoutAFileStaysOffTheTimeline()
        {
            // No SourceFileAddress is set, which is how an online item not yet downloaded arrives.
            var online = new MaterialModel { ID = "tune", DisplayName = "tune", Category = "Calm", _Type = MaterialType.Video };
            _Timeline.Drop(new List<MaterialModel> { online }, new System.Windows.Point(0, 0));

            Assert.Empty(_Timeline.Items);
            // Nothing reached the engine either: the player reports 0 frames.
            Assert.Equal(0, new PlayManager(_Engine, 0, 800, 450, null).TotalFrameNo);
            Assert.False(ProjectManagerImpl.Instance.Changed);
        }
    }
}
