/*
 * Exercises the program's bookkeeping through the two doors its screens use: ApiClient's static
 * helpers, and Entry.Instance.CallApi, which takes a "Service.Action" path with optional Data and
 * returns a ResponseEntity whose Code and Data the tests read. The tests share process-wide state,
 * namely ServiceCollection.Current, ProjectManagerImpl.Instance and the messenger, so every
 * registration made here is removed before the test ends. Project creation is tried only after
 * LoadingSystemData has run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using MovieMaker.Bll.Services;
using MovieMaker.Bridge;
using MovieMaker.Communication.ITF;
using MovieMaker.Config;
using MovieMaker.DependencyInjection;
using MovieMaker.GAService.ITF;
using MovieMaker.GuideService.Interfaces;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ProjectManagementModel;
using Xunit;

namespace WelteTra.Tests
{
    /// <summary>
    /// The program's own bookkeeping, reached as the program reaches it: through ApiClient, or
    /// through Entry where the screens call it directly.
    /// </summary>
    public class BridgeTests
    {
        /// <summary>
        /// Wraps a path and an optional payload in a RequestEntity and sends it through the Entry
        /// singleton, so each test reads the same response shape the screens receive.
        /// </summary>
        private static ResponseEntity Call(string path, object data = null)
        {
            return Entry.Instance.CallApi(new RequestEntity { Path = path, Data = data });
        }

        [Fact]
        public void LoadingDataRegistersWhatTheStartPathResolves()
        {
            ApiClient.InitEnvironment();
            // The callback receives the collection that LoadingSystemData fills. Capturing it lets
            // the next assertion check that it is the process-wide ServiceCollection.Current and
            // not a separate collection.
            IServiceCollection handedOn = null;
            Assert.True(ApiClient.LoadingSystemData(services => handedOn = services));

            Assert.Same(ServiceCollection.Current, handedOn);
            // Every service the start path resolves must be registered. A null from GetService for
            // any one of these types fails the test.
            foreach (var type in new[] { typeof(ILog), typeof(IUserOperateData), typeof(IProjectManager), typeof(IPCContainer),
                typeof(IFileOpration), typeof(IAdMessageService), typeof(IUserConfig), typeof(IGuideService), typeof(IRecentProject), typeof(IGAService) })
            {
                Assert.NotNull(ServiceCollection.Current.GetService(type));
            }
            // The registered project manager must be the ProjectManagerImpl singleton itself, so
            // code using the interface and code using Instance see the same current project.
            Assert.Same(ProjectManagerImpl.Instance, ServiceCollection.Current.GetService(typeof(IProjectManager)));
        }

        [Fact]
        public void CreatedProjectIsListedAndIsNoTemplate()
        {
            // As at start-up: the engine runs before the project window creates a project.
            Assert.True(ApiClient.LoadingSystemData(services => { }));
            string announced = null;
            var player = new object();
            // A plain object is the recipient so it can be unregistered right after the call,
            // leaving no handler on the shared messenger for later tests.
            MVVMLight.Messaging.Messenger.Default.Register<string>(player, MessageTokenType.CreateNewProject_Token, s => announced = s);
            Assert.True(ApiClient.CreateProject(ApiClient.GetAspectRatioModelList().First()));
            MVVMLight.Messaging.Messenger.Default.Unregister(player);
            // CreateProject must have announced the new project under CreateNewProject_Token.
            Assert.NotNull(announced);

            // The first entry of the recent list is taken as the project just created. Data is
            // cast with as, so a list of another type would give null here.
            var created = (Call("RecentProject.LoadRecentProject").Data as List<RecentProjectModel>).First();
            Assert.True(created.CanUse);
            Assert.True(File.Exists(created.SavePath));
            // A project file the program wrote itself must not be read as a template.
            Assert.False((bool)Call("ProjectManage.CheckTemplateProject", created.SavePath).Data);

            // A JSON file whose Type is "Movie Template" must count as a template. The random name
            // keeps runs apart.
            string template = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mmm");
            File.WriteAllText(template, "{\"Type\":\"Movie Template\"}");
            Assert.True((bool)Call("ProjectManage.CheckTemplateProject", template).Data);
            File.Delete(template);
        }

        [Fact]
        public void SizeFindsItsAspectRatio()
        {
            // 1280x720 must match 16:9 and the swapped size must match 9:16, so orientation counts
            // in the match.
            Assert.Equal("16:9", ApiClient.GetAspectRatioModel(new Size(1280, 720)).Name);
            Assert.Equal("9:16", ApiClient.GetAspectRatioModel(new Size(720, 1280)).Name);
            // The project window selects the default in its list, so it must be one of its items.
            Assert.Contains(ApiClient.GetAspectRatioModel(Size.Empty), ApiClient.GetAspectRatioModelList());
            // 100x37 matches no listed ratio. Through Entry this must come back as a response with
            // a code other than 1, not as a thrown exception.
            Assert.NotEqual(1, Call("AspectRatio.GetAspectRatioModel", new Size(100, 37)).Code);
        }

        [Fact]
        public void MissingFileAndUnknownPathTakeTheErrorBranch()
        {
            // A missing project file must give a code other than 1 and Data false, so callers can
            // cast Data to bool without a null check.
            var missing = Call("ProjectManage.CheckTemplateProject", Path.Combine(Path.GetTempPath(), "no-such-project.mmm"));
            Assert.NotEqual(1, missing.Code);
            Assert.False((bool)missing.Data);

            // An action that no service knows must give the dedicated ResponseEntity.UnknownPath
            // code.
            Assert.Equal(ResponseEntity.UnknownPath, Call("Project.NoSuchAction").Code);
        }
    }
}
