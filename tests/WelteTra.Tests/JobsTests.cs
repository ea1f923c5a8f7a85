using System.IO;
using System.Text;
using MovieMaker.Bll.Services;
using MovieMaker.Models;
using Xunit;

namespace WelteTra.Tests
{
    public class JobsTests
    {
        /// <summary>
        /// Import: a music file is measured from its container, in frames at the engine's 25 fps.
        /// </summary>
        [Fact]
        public void ImportedMusicGetsItsLengthInFrames()
        {
            string wav = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wav");
            int rate = 8000, samples = rate * 2;
            using (var writer = new BinaryWriter(File.Create(wav)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + samples);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                writer.Write(rate);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(samples);
                writer.Write(new byte[samples]);
            }

            var model = FileOpration.GetModelByFileImport(wav, null, 0);
            Assert.Equal(MediaType.Music, model.Category);
            Assert.Equal(50, model.FpsLength);
            Assert.Equal(50, FileOpration.GetVideoProperties(wav, null, 0).Video.Length);
            Assert.Null(FileOpration.GetVideoProperties(wav + ".missing", null, 0));
            File.Delete(wav);
        }
    }
}
