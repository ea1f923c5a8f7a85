using System;
using System.IO;
using System.Threading.Tasks;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bridge;
using MovieMaker.Bridge.SingleFlow.Update;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.EnumType;
using Xunit;

namespace WelteTra.Tests
{
    public class StubsTests
    {
        private static ResponseEntity Call(string path, object data = null)
        {
            return Entry.Instance.CallApi(new RequestEntity { Path = path, Data = data });
        }

        [Fact]
        public void UpdateIsOfferedOnlyForANewerVersionAndItsInstallerIsDownloaded()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "version.txt"), new[] { "2.5.0.0", "Faster export" });
            File.WriteAllBytes(Path.Combine(folder, "setup.exe"), new byte[300000]);
            try
            {
                Assert.False(((UpdateResponseEntity)Call("Update.CheckUpdate", new Version(2, 5, 0, 0)).Data).CheckUpdate);
                Assert.Throws<FileNotFoundException>(() => Call("Update.StartDownload"));

                var update = (UpdateResponseEntity)Call("Update.CheckUpdate", new Version(2, 4, 9, 9)).Data;
                Assert.True(update.CheckUpdate);
                Assert.Equal("2.5.0.0", update.UpdateInfo.LatestVersion);
                Assert.Equal(new[] { "Faster export" }, update.UpgradeInfos);

                int progress = 0;
                var done = new TaskCompletionSource<string>();
                Call("Update.Register", new UpdateRequestEntity
                {
                    UpdateProgressAction = p => progress = p,
                    DownloadCompleteAction = (sender, e) => done.SetResult(sender as string),
                    DownloadErrorAction = ex => done.SetException(ex)
                });
                Call("Update.StartDownload");
                Assert.True(done.Task.Wait(10000));
                Assert.Equal(100, progress);
                Assert.Equal(300000, new FileInfo(done.Task.Result).Length);
            }
            finally
            {
                Call("Update.ClearUp");
                Call("Update.Ungister");
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EngineKeepsTheTimelineItIsToldAndExportsItsLength()
        {
            var engine = MovieMakerClient.TemplateContext;
            Assert.True(engine.OpenNew("127.0.0.1", 9102));
            engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_CREATE));
            Assert.True(engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.add_track, new AddTrackContent(TrackType.V, "Track0", true))));
            var first = new AddClipContent { ID = "a", In = "0", Out = "24", TrackID = "Track0", Index = 0 };
            Assert.True(engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.add_clip, first)));
            Assert.True(engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.add_clip,
                new AddClipContent { ID = "b", In = "0", Out = "49", BlankLength = "10", TrackID = "Track0", Index = 1 })));
            // An alter replaces the clip with the same ID, a partial one keeps what it does not
            // name (track, gap); a clip for an unknown track is refused.
            Assert.True(engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.alter_clip, first.ToAlterClip("0", "49", 0))));
            Assert.True(engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.ALERT, new ContentBase { ID = "b", Out = "59" })));
            Assert.False(engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.add_clip, new AddClipContent { ID = "c", In = "0", Out = "9", TrackID = "TrackX" })));

            var player = new PlayManager(engine, 0, 640, 360, "atsc_450p_25");
            Assert.Equal(120, player.TotalFrameNo);
            player.Seek(100, MovieCommand.pause);
            Assert.Equal("00:00:04.00", player.CurrentTimeStr);

            string xml = engine.GetMeltXmlPath(CommandBuilder.BuildCommand(MovieCommand.SAVE_XMLFILE));
            var export = MovieMakerClient.ExportContext;
            Assert.True(export.OpenNew("127.0.0.1", 9100));
            Assert.True(export.PlayControl(CommandBuilder.BuildCommand(MovieCommand.EXPORT_MOVIE, new ExportMovieContent { XmlFile = xml, FileName = "out.mp4" })));
            Assert.Equal(120, export.GetFramePos(CommandBuilder.BuildCommand(MovieCommand.EXPORT_TOTALPOS)));

            engine.Close();
            export.Close();
            Assert.False(engine.SendCommand(CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_CREATE)));
        }
    }
}
