/*
 * Drives a project's life through ApiClient, Entry, ProjectManagerImpl.Instance and the engine
 * context MovieMakerClient.DefaultContext. Where media must be dropped, the player and timeline
 * are joined as the shell joins them. NewProjectWithClip puts one clip both into the engine, by
 * command, and into the model, as an OperationLog, so saved files and engine XML both carry it.
 * The tests read results back from the recent list, files on disk and the manager's Saved and
 * Changed flags. The manager, the engine context and the messenger are shared, so registrations
 * are undone and the engine is restarted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Bridge;
using MovieMaker.Communication;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MovieMaker.RegistModule;
using MovieMaker.StoryTimeline.TimeLine;
using MVVMLight.Messaging;
using WelteTra.Modules.PlayerMainModel;
using Xunit;

namespace WelteTra.Tests
{
    /// <summary>
    /// The project's life as the menu and the project window drive it: new, save, save as, open
    /// and autosave through ApiClient and Entry, and the licence-key window.
    /// </summary>
    public class ProjectLifeTests
    {
        private static ProjectManagerImpl Manager
        {
            get { return ProjectManagerImpl.Instance; }
        }

        /// <summary>
        /// Reads the recent list through Entry, as the project window does. Data is cast with as,
        /// so a list of another type gives null.
        /// </summary>
        private static List<RecentProjectModel> Recent()
        {
            return Entry.Instance.CallApi(new RequestEntity { Path = "RecentProject.LoadRecentProject" }).Data as List<RecentProjectModel>;
        }

        private static RecentProjectModel Listed(string savePath)
        {
            // Single fails if the path is missing from the list or listed twice, so every lookup
            // also checks for duplicates.
            return Recent().Single(p => p.SavePath == savePath);
        }

        private static string NewPath()
        {
            // Each call gives a fresh random folder, so projects from different tests never share
            // a path.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "My film.mmm");
        }

        /// <summary>A new project with one clip on its first track, in the engine and in the model, as the timeline keeps it.</summary>
        private static AddClipContent NewProjectWithClip(MaterialModel material)
        {
            // System data is loaded inside the helper, so the services exist whichever test runs
            // first.
            Assert.True(ApiClient.LoadingSystemData(services => { }));
            Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().First()));
            var clip = new AddClipContent { ID = "clip1", TrackID = "Track0", In = "0", Out = "99", Resource = "holiday.mp4", RawModel = material };
            // Track0 is added to the engine first, then the clip that names it.
            Assert.True(MovieMakerClient.DefaultContext.SendCommand(CommandBuilder.BuildCommand(MovieCommand.PROJECT_TIMELINE_ADD_TRACK, new { ID = "Track0" })));
            Assert.True(MovieMakerClient.DefaultContext.SendCommand(CommandBuilder.BuildCommand(MovieCommand.addClip, clip)));
            var log = new OperationLog();
            log._videos.Add(clip);
            // The same clip goes into an OperationLog on the current project, and Changed is set,
            // so a save has the clip to write and is not skipped as unchanged.
            Manager.CurrentProject._OperationLogs.Add(log);
            Manager.Changed = true;
            return clip;
        }

        /// <summary>
        /// As the shell joins them: the player (PlayerMainVM, its window opened as InitiPlayManager
        /// opens it) and the timeline, on the main engine; the user drops a picture on the first track.
        /// </summary>
        private static void WithPlayerAndTimeline(Action<Action> job)
        {
            Assert.True(ApiClient.LoadingSystemData(services => { }));
            var player = new PlayerMainVM();
            var window = PlayerMainVM.PlayManager;
            // The static PlayManager is swapped for one on the main engine and restored in
            // finally, so later tests get the previous one back.
            PlayerMainVM.PlayManager = new PlayManager(MovieMakerClient.DefaultContext, 7, 800, 450, "atsc_450p_25");
            var timeline = new TimeLineModel(MovieMakerClient.DefaultContext);
            var picture = new MaterialModel { ID = "beach", DisplayName = "beach", Category = MediaType.Pictures, _Type = MaterialType.Image, SourceFileAddress = "beach.png" };
            try
            {
                // The job receives the drop as an action, so it can create or open a project first
                // and drop afterwards. The drop lands at the timeline's origin.
                job(() => timeline.Drop(new List<MaterialModel> { picture }, new System.Windows.Point(0, 0)));
                // Checked after the job: the dropped picture must appear as a timeline item titled
                // after it.
                Assert.Contains(timeline.Items, i => i.Title == "beach");
            }
            finally
            {
                // PlayerMainVM and TimeLineModel register on the messenger, so both are
                // unregistered to leave no handler for the next test.
                Messenger.Default.Unregister(player);
                Messenger.Default.Unregister(timeline);
                PlayerMainVM.PlayManager = window;
            }
        }

        [Fact]
        public void NewProjectKeepsItsAspectRatioAndFrameRateWhenSavedAndOpenedAgain()
        {
            string path = NewPath();
            WithPlayerAndTimeline(dropPicture =>
            {
                // 4:3 is chosen so the engine profile written on save can be checked.
                Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().Single(r => r.Name == "4:3")));
                dropPicture();
                Assert.True(ApiClient.SaveProject(path));
                Assert.NotNull(ApiClient.OpenProject(path, false));

                // The root profile attribute of the engine file must record the 4:3 choice.
                Assert.Equal("hdv_1080_25p_4_3", (string)XDocument.Load(Listed(path).CppSavePath).Root.Attribute("profile"));
                // The picture's five seconds at 25 frames a second.
                Assert.Equal("00:00:05.00", PlayerMainVM.PlayManager.TotalTimeStr);
            });
        }

        /// <summary>A never-saved draft stays listed after a clean exit and, opened from the list, takes media onto its tracks.</summary>
        [Fact]
        public void NeverSavedDraftOpenedFromTheListTakesMedia()
        {
            WithPlayerAndTimeline(dropPicture =>
            {
                Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().First()));
                // The path is read before DeleteProjectFile. Listed below must still find the
                // draft after that call.
                string draft = Manager.CurrentProject.SavePath;
                ApiClient.DeleteProjectFile();

                Assert.NotNull(ApiClient.OpenProject(Listed(draft).SavePath, false));
                dropPicture();
                // After the drop, the engine's XML must name the picture's file.
                Assert.Contains("beach.png", File.ReadAllText(MovieMakerClient.DefaultContext.GetMeltXmlPath(null)));
            });
        }

        /// <summary>A save the engine refuses is not taken for done: the project stays changed and unsaved.</summary>
        [Fact]
        public void RefusedSaveLeavesTheProjectChanged()
        {
            // With the engine context closed, the save cannot succeed. The finally block starts
            // the engine again for the tests that follow.
            NewProjectWithClip(new MaterialModel());
            MovieMakerClient.DefaultContext.Close();
            try
            {
                Assert.False(ApiClient.SaveProject(NewPath()));
                // The flags are checked together: still changed, and not saved.
                Assert.True(Manager.Changed && !Manager.Saved);
            }
            finally
            {
                EngineHost.Start();
            }
        }

        [Fact]
        public void SavedProjectOpensAgainWithItsClipsAndNamesItsMissingOnlineMaterials()
        {
            // The folder under Effects is a fresh GUID, so it is absent on disk and the open must
            // report this material as missing.
            var online = new MaterialModel { ID = "sparkle", ElementModel = new ClientElementFile { Id = "sparkle", RelativePath = Path.Combine("Effects", Guid.NewGuid().ToString("N")) } };
            NewProjectWithClip(online);
            // A new project is listed, but not as an autosave.
            Assert.False(Listed(Manager.CurrentProject.SavePath).IsAutoSave);
            string path = NewPath();
            Assert.True(ApiClient.SaveProject(path));
            Assert.True(Manager.Saved && !Manager.Changed);
            Assert.False(Listed(path).IsAutoSave);
            // Save As: the copy gets an engine project of its own.
            string copy = NewPath();
            Assert.True(ApiClient.SaveProjectAs(copy));
            // Save As must give the copy an engine file different from the original's.
            Assert.NotEqual(Listed(path).CppSavePath, Listed(copy).CppSavePath);

            // A new project is created first, so opening the saved one must replace it.
            Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().First()));
            string replayed = null;
            var player = new object();
            // Opening must send RePlay_Token, and the handler records that it arrived.
            Messenger.Default.Register<string>(player, MessageTokenType.RePlay_Token, s => replayed = s);
            var lost = ApiClient.OpenProject(path, false);
            Messenger.Default.Unregister(player);

            // OpenProject returns the online materials it could not find. Here that is the single
            // clip's material, sparkle.
            Assert.Equal(new[] { "sparkle" }, lost.Select(m => m.ID));
            Assert.NotNull(replayed);
            Assert.Equal(path, Manager.CurrentProject.SavePath);
            Assert.Equal("holiday.mp4", Manager.CurrentProject._OperationLogs.Single()._videos.Single().Resource);
            // A project just opened from disk counts as saved and unchanged.
            Assert.True(Manager.Saved && !Manager.Changed);
            // After opening, the engine's XML must hold the clip's resource.
            Assert.Contains("holiday.mp4", File.ReadAllText(MovieMakerClient.DefaultContext.GetMeltXmlPath(string.Empty)));
        }

        [Fact]
        public void ProjectThatCannotBeOpenedLeavesTheCurrentOne()
        {
            NewProjectWithClip(null);
            string path = NewPath();
            Assert.True(ApiClient.SaveProject(path));
            // With its engine file removed, the saved project can no longer be opened.
            File.Delete(Listed(path).CppSavePath);
            Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().First()));
            var current = Manager.CurrentProject;

            // A missing .mmm path must give null as well.
            Assert.Null(ApiClient.OpenProject(path + ".missing", false));
            // The engine refuses a project whose engine file is gone.
            Assert.Null(ApiClient.OpenProject(path, false));
            // After both failed opens, the project created just before must still be current.
            Assert.Same(current, Manager.CurrentProject);
        }

        [Fact]
        public void AutosaveIsListedUntilDeletedAndOpensAsNeverSaved()
        {
            NewProjectWithClip(null);
            // Only entries marked autosave whose file lies in the cache's Backup/Project folder
            // count as backups.
            string backupFolder = Path.Combine(PathUtils.CachePath, "Backup", "Project");
            Func<List<RecentProjectModel>> backups = () => Recent().Where(p => p.IsAutoSave && Path.GetDirectoryName(p.SavePath) == backupFolder).ToList();
            // Exactly one backup of the current project is expected, and Single fails on none or
            // on several.
            ApiClient.AutoSaveProject();
            var backup = backups().Single();

            // Opened with the second argument true, unlike every other open in these tests.
            Assert.NotNull(ApiClient.OpenProject(backup.SavePath, true));
            Assert.Equal("holiday.mp4", Manager.CurrentProject._OperationLogs.Single()._videos.Single().Resource);
            // Recovered work is unsaved and changed: closing asks to save it.
            Assert.True(!Manager.Saved && Manager.Changed);

            // After this call the filtered list must be empty.
            Manager.DeleteAutoSaveProject("Project");
            Assert.Empty(backups());
        }

        [Fact]
        public void LicenceKeyIsRefusedAndTheInstallationStaysUnregistered()
        {
            // A key in four dash-separated groups that registration must refuse.
            var window = new LicenseKeyWindowVM { LicenseKey = "ABCD-EFGH-IJKL-MNOP" };
            bool registered = false;
            // Both success signals are watched: the window's Registered event and the
            // UpdateAppName message to the shell.
            window.Registered += (sender, e) => registered = true;
            bool refreshed = false;
            var shell = new object();
            Messenger.Default.Register<bool>(shell, MessageTokenType.UpdateAppName, b => refreshed = true);
            window.RegisterCommand.Execute(null);
            Messenger.Default.Unregister(shell);

            // The refusal shows through Message, set to the window's InvalidKeyMessage.
            Assert.Equal(LicenseKeyWindowVM.InvalidKeyMessage, window.Message);
            Assert.False(registered || refreshed);
        }
    }
}
