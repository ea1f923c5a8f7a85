using System.Configuration;
using System.IO;
using WelteTra.AppStart;
using Xunit;

namespace WelteTra.Tests
{
    public class JobsTests
    {
        /// <summary>
        /// The skin setting: a written skin name is saved and read back; an absent key reads null.
        /// </summary>
        [Fact]
        public void ConfigurationProxySavesTheSkinName()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".config");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"skinName\" value=\"Default\" /></appSettings></configuration>");
            var map = new ExeConfigurationFileMap { ExeConfigFilename = file };

            new ConfigurationProxy(ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None))["skinName"] = "Dark";

            var reread = new ConfigurationProxy(ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None));
            Assert.Equal("Dark", reread["skinName"]);
            Assert.Null(reread["noSuchKey"]);
            Assert.Null(new ConfigurationProxy(null)["skinName"]);
            File.Delete(file);
        }
    }
}
