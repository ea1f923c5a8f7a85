using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using MovieMaker.Bridge;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.Models.Model.RatioModel;
using Xunit;

namespace WelteTra.Tests
{
    public class BridgeTests
    {
        private static ResponseEntity Call(string path, object data = null)
        {
            return Entry.Instance.CallApi(new RequestEntity { Path = path, Data = data });
        }

        [Fact]
        public void CreatedProjectIsListedAndIsNoTemplate()
        {
            var ratio = (Call("AspectRatio.GetAspectRatioModelList").Data as List<AspectRatioModel>).First();
            Assert.IsType<bool>(Call("Project.CreateProject", ratio).Data);

            var recent = Call("RecentProject.LoadRecentProject").Data as List<RecentProjectModel>;
            var created = recent.First();
            Assert.True(created.CanUse);
            Assert.True(File.Exists(created.SavePath));
            Assert.False((bool)Call("ProjectManage.CheckTemplateProject", created.SavePath).Data);

            string template = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mmm");
            File.WriteAllText(template, "{\"Type\":\"Movie Template\"}");
            Assert.True((bool)Call("ProjectManage.CheckTemplateProject", template).Data);
            File.Delete(template);
        }

        [Fact]
        public void SizeFindsItsAspectRatio()
        {
            var match = Call("AspectRatio.GetAspectRatioModel", new Size(1280, 720));
            Assert.Equal(1, match.Code);
            Assert.Equal("16:9", ((AspectRatioModel)match.Data).Name);
            Assert.Equal("9:16", ((AspectRatioModel)Call("AspectRatio.GetAspectRatioModel", new Size(720, 1280)).Data).Name);
            Assert.NotNull(Call("AspectRatio.GetAspectRatioModel", Size.Empty).Data);
            Assert.NotEqual(1, Call("AspectRatio.GetAspectRatioModel", new Size(100, 37)).Code);
        }

        [Fact]
        public void MissingFileAndUnknownPathTakeTheErrorBranch()
        {
            var missing = Call("ProjectManage.CheckTemplateProject", Path.Combine(Path.GetTempPath(), "no-such-project.mmm"));
            Assert.NotEqual(1, missing.Code);
            Assert.False((bool)missing.Data);

            Assert.Equal(ResponseEntity.UnknownPath, Call("Project.NoSuchAction").Code);
        }
    }
}
