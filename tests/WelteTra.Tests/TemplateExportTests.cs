using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Configs;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Model;
using MovieMaker.Common.Utls;
using MovieMaker.Communication;
using MovieMaker.ElementsManager;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MovieMaker.Models.Model.Templates;
using WelteTra.Modules.ExportModule;
using WelteTra.Modules.ResourceModule.MyFiles.ViewModels;
using WelteTra.Modules.TemplateModule;
using Xunit;

namespace WelteTra.Tests
{
    /// <summary>Templates and export; they share the template engine, so they run one after another.</summary>
    public class TemplateExportTests
    {
        private static TemplateModel Shipped()
        {
            return TemplateRepository.GetAllTpls(false, null).Single(t => t.Name == "Two Photos");
        }

        /// <summary>The template's slots as the editor gets them, each holding its template clip.</summary>
        private static List<ClipViewModel> Slots(TemplateModel tpl, out List<AddClipContent> clips)
        {
            var project = SerializerFactory.GetSerilizer(SerializerProviderType.JSON).DeSerialize<ProjectManagementModel>(tpl.ProjectFile);
            clips = project._OperationLogs[0]._videos;
            var slots = TemplateModelExt.ToStageViewModel(tpl.Stages).Single().Clips;
            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].TpContentInfo = clips[i];
            }
            return slots;
        }

        /// <summary>The template's engine project in the template engine and its player, as the editor plays it.</summary>
        private static PlayManager TemplatePlayer(TemplateModel tpl)
        {
            Assert.True(EngineHost.StartTemplate());
            Assert.True(MovieMakerClient.TemplateContext.SendCommand(CommandBuilder.BuildCommand(MovieCommand.LOAD, new ProjectContent { FileName = tpl.CppProjectFile })));
            return new PlayManager(MovieMakerClient.TemplateContext, 0, 320, 180, "atsc_450p_25");
        }

        /// <summary>
        /// The bundled template is listed under its catalog with its preview page, usable, and
        /// its stage's slots come from its project (filler pictures from its folder).
        /// </summary>
        [Fact]
        public void TheShippedTemplateListsWithStagesFromItsProject()
        {
            var tpl = Shipped();

            Assert.Equal("Basic", tpl.TpCatelog);
            Assert.True(tpl.IsDownload && tpl.Enable);
            Assert.Equal("preview.html", Path.GetFileName(tpl.URL));
            Assert.True(File.Exists(tpl.CppProjectFile) && File.Exists(tpl.BgMusic));
            List<AddClipContent> clips;
            var slots = Slots(tpl, out clips);
            Assert.Equal(clips.Select(c => c.ID), slots.Select(s => s.ID));
            Assert.All(slots, s => Assert.True(s.CanReplace && File.Exists(s.NullFile)));
            // The fillers of slots left empty are where the editor reads them.
            Assert.All(slots, s => Assert.True(File.Exists(Path.Combine(PathUtils.TplMaterialCachPath, tpl.Name, Path.GetFileNameWithoutExtension(s.NullFile) + ".webm"))));
        }

        /// <summary>
        /// Only a bundled template whose files are missing is disabled (the feedback view); a
        /// downloadable one not yet downloaded stays enabled, so Next asks for the download.
        /// </summary>
        [Fact]
        public void OnlyABundledTemplateWithoutItsFilesIsDisabled()
        {
            var online = new TemplateModel { ElementModel = new ElementFile { RelativePath = Path.GetRandomFileName() } };
            TemplateRepository.LoadDnldTpl(online);
            Assert.False(online.IsDownload);
            Assert.True(online.Enable);

            string catalog = Path.Combine(PathUtils.ConfigAppPath, "TP", Path.GetRandomFileName());
            string name = Path.GetRandomFileName();
            Directory.CreateDirectory(Path.Combine(catalog, name));
            try
            {
                var broken = TemplateRepository.GetAllTpls(false, null).Single(t => t.Name == name);
                Assert.False(broken.Enable);
                Assert.Empty(broken.Stages);
            }
            finally
            {
                Directory.Delete(catalog, true);
            }
        }

        /// <summary>
        /// In the template editor, a clip dropped on another asks their exchange, allowed when each media fits the
        /// other slot (a 2 s video does not fill a 3 s slot); a drop on itself asks nothing.
        /// </summary>
        [Fact]
        public void DroppingAClipOnAnotherAsksToExchangeThem()
        {
            List<AddClipContent> clips;
            var slots = Slots(Shipped(), out clips);
            slots.ForEach(s => s.ContentInfo = s.TpContentInfo as AddClipContent);
            var asked = new List<Tuple<ClipViewModel, ClipViewModel, bool>>();
            slots[1].DropCompleted += (source, dest, allowed) => asked.Add(Tuple.Create(source, dest, allowed));

            slots[1].Drop(slots[0]);
            slots[1].Drop(slots[1]);
            slots[0].ContentInfo.RawModel = new MaterialModel { Category = MediaType.Videos, FpsLength = 50 };
            slots[1].Drop(slots[0]);

            Assert.Equal(2, asked.Count);
            Assert.Same(slots[0], asked[0].Item1);
            Assert.Same(slots[1], asked[0].Item2);
            Assert.True(asked[0].Item3);
            Assert.False(asked[1].Item3);
        }

        /// <summary>
        /// The editor's slots as Next fills them with two of the user's pictures: once the editor has
        /// laid them out, each seeks to its own clip's start (the second after the first's 75 frames)
        /// and shows the user's picture, not the template's filler.
        /// </summary>
        [Fact]
        public void EditorSlotsSeekToTheirClipsAndShowTheUsersPictures()
        {
            List<AddClipContent> clips;
            var slots = Slots(Shipped(), out clips);
            var editor = new TemplateEditViewModel();
            foreach (var slot in slots)
            {
                var tp = slot.TpContentInfo;
                slot.ContentInfo = new AlertClip
                {
                    ID = tp.ID, In = "0", Out = (int.Parse(tp.Out) - int.Parse(tp.In)).ToString(), TrackID = tp.TrackID,
                    RawModel = new MaterialModel { Category = MediaType.Pictures, ThumImagePath = tp.ID + "_mine.png" }
                };
                editor.ImportVideos.Add(slot.ContentInfo);
            }

            editor.ImportVideos.SynchronousData();
            slots.ForEach(s => s.SetImg(s.ContentInfo));

            Assert.Equal(new[] { 0, 75 }, slots.Select(s => s.ContentInfo.Start + s.OffsetFrame));
            Assert.Equal(new[] { "slot1_mine.png", "slot2_mine.png" }, slots.Select(s => s.PreviewPath));
        }

        /// <summary>The editor's Play, disabled while the preview plays, comes back when it reaches its end.</summary>
        [Fact]
        public void PlayComesBackWhenThePreviewEnds()
        {
            var player = TemplatePlayer(Shipped());
            try
            {
                var strip = new PlayInfoViewModel(player);
                player.Seek(player.TotalFrameNo - 5, MovieCommand.pause);
                strip.PlayCommand.Execute(null);
                Assert.False(strip.IsPlayEnable);

                PanelsTests.WaitFor(() => strip.IsPlayEnable);
                Assert.False(strip.IsPauseEnable);
            }
            finally
            {
                MovieMakerClient.TemplateContext.Close();
            }
        }

        /// <summary>Replaced music ends on the template's last frame, so the movie keeps its length.</summary>
        [Fact]
        public void ReplacedMusicEndsWithTheTemplate()
        {
            var tpl = Shipped();
            var player = TemplatePlayer(tpl);
            try
            {
                var project = SerializerFactory.GetSerilizer(SerializerProviderType.JSON).DeSerialize<ProjectManagementModel>(tpl.ProjectFile);
                var music = new ReplaceMusicVM(project._OperationLogs, player.TotalFrameNo) { MusicPath = tpl.BgMusic };

                Assert.True(music.Apply());
                Assert.Equal(150, player.TotalFrameNo);
            }
            finally
            {
                MovieMakerClient.TemplateContext.Close();
            }
        }

        /// <summary>
        /// The template editor's autosave (every 20 s) goes on after one that fails (a file stands
        /// where the project's folder goes): the next one writes the backup.
        /// </summary>
        [Fact]
        public void TemplateAutosaveGoesOnAfterAFailedOne()
        {
            var project = new ProjectManagementModel();
            project._OperationLogs.Add(new ProjectManagementModel.OperationLog());
            string folder = Path.Combine(PathUtils.RecentProjectsCachePath, project.Id);
            string backup = Path.Combine(PathUtils.CachePath, "Backup", "Template");
            File.WriteAllText(folder, "");
            Directory.CreateDirectory(backup);
            try
            {
                TemplateProjectProcess.Instance.Start(new TemplateEditViewModel { ProjectModel = project });
                // The first autosave removes the old backup, then fails.
                Thread.Sleep(15000);
                PanelsTests.WaitFor(() => !Directory.Exists(backup));
                Thread.Sleep(500);
                File.Delete(folder);

                Thread.Sleep(15000);
                PanelsTests.WaitFor(() => Directory.Exists(backup) && Directory.GetFiles(backup, "*.tpl").Length == 1);
            }
            finally
            {
                TemplateProjectProcess.Instance.Stop();
                if (Directory.Exists(folder)) Directory.Delete(folder, true); else File.Delete(folder);
            }
        }

        /// <summary>
        /// Online templates: two of one category, as the resource check hands them to the browser
        /// (their category once per template), are both listed under it.
        /// </summary>
        [Fact]
        public void TwoOnlineTemplatesOfOneCategoryAreListed()
        {
            PanelsTests.InOwnDomain(ListOnlineTemplates);
        }

        private static void ListOnlineTemplates()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResourceServer");
            try
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, ResourceServer.ConfigFileName), "{\"Template\":{\"Categories\":[{\"Id\":\"c1\",\"Title\":\"Travel\"}],\"Elements\":["
                    + "{\"Id\":\"t1\",\"ParentId\":\"c1\",\"Title\":\"Beach\",\"RelativePath\":\"Template/t1\"},{\"Id\":\"t2\",\"ParentId\":\"c1\",\"Title\":\"City\",\"RelativePath\":\"Template/t2\"}]}}");
                ApiClient.InitSystemResource();
                PanelsTests.WaitFor(() => ElementsService.IsNewConfigPrepared);
                var category = ElementsService.GetElementsByRscType(ResourceTypes.Template).Single();

                var listed = TemplateRepository.GetTpls(new List<ClientCategoryFile> { category, category });

                Assert.Equal(new[] { ("Beach", "Travel"), ("City", "Travel") }, listed.Select(t => (t.Name, t.TpCatelog)));
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("failure", e.ToString());
            }
            finally
            {
                Directory.Delete(folder, true);
                File.Delete(ElementsService.ConfigPath);
            }
        }

        /// <summary>
        /// The export of a new, empty project (0 frames) tells the engine the chosen file, encoder
        /// and size, and still ends, complete. The view model is set up as its constructor does
        /// (config, default audio level, the main player and its engine, PC platform): that
        /// constructor reaches the app's WPF context, which Mono cannot load.
        /// </summary>
        [Fact]
        public void ExportTellsTheEngineTheFileAndFormatAndEnds()
        {
            if (MovieMakerClient.DefaultContext.IsClosed)
            {
                EngineHost.Start();
            }
            Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().First()));
            var vm = (ExportFromWPFVM)FormatterServices.GetUninitializedObject(typeof(ExportFromWPFVM));
            typeof(ExportFromWPFVM).GetProperty("ExportConfig").SetValue(vm, XMLHelper.GetExportConfig());
            typeof(ExportFromWPFVM).GetField("defaultAudioDecoderLevel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, "normal");
            vm.PlayManager = new PlayManager(MovieMakerClient.DefaultContext, 0, 320, 180, "atsc_450p_25");
            vm.ClientProxy = MovieMakerClient.DefaultContext;
            vm.ExportName = "My Movie";
            vm.IsExportPCPlatform = true;
            var export = vm.ExportProcessAsync(null);

            Assert.True(export.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(export.Result);
            var asked = EngineExport.Last;
            Assert.Equal(vm.ExportFullName, asked.FileName);
            Assert.Equal(vm.PlatFormTypeItem.VideoDecoder, asked.VideoEncoder);
            Assert.Equal(vm.PlatFormTypeItem.Resolution, asked.Width + "x" + asked.Height);
            Assert.Equal(0, asked.Frames);
            Assert.Equal(100, vm.ExportProgressPercentage);
        }
    }
}
