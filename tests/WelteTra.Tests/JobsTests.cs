/*
 * Writes small media files to the temp folder and passes them to FileOpration's import and
 * property readers, checking the category and the length in frames. One test builds a minimal PCM
 * WAV byte by byte. The other builds MPEG-4 style boxes with Box and writes the same bytes under
 * two extensions. Each file is deleted after use.
 */
using System;
using System.IO;
using System.Linq;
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
            // 8000 one-byte samples a second for two seconds is 16000 samples, and 2 s at 25 fps
            // gives the expected 50 frames.
            int rate = 8000, samples = rate * 2;
            using (var writer = new BinaryWriter(File.Create(wav)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after this field: 36 header bytes plus the data.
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
            // GetVideoProperties must report the same 50 frames through its Video part.
            Assert.Equal(50, FileOpration.GetVideoProperties(wav, null, 0).Video.Length);
            // A file that does not exist must give null, not an exception.
            Assert.Null(FileOpration.GetVideoProperties(wav + ".missing", null, 0));
            File.Delete(wav);
        }

        /// <summary>
        /// Import: a QuickTime or 3GP video is measured from its container by the MPEG-4 reader. The
        /// file here is a two-second container: its type box and a movie header (time scale 1000,
        /// duration 2000), no media.
        /// </summary>
        [Fact]
        public void ImportedQuickTimeAnd3gpVideosGetTheirLength()
        {
            // Only the bytes set below are non-zero. The rest of the movie header stays zero.
            var header = new byte[100];
            header[14] = 0x03;
            header[15] = 0xE8;
            header[18] = 0x07;
            header[19] = 0xD0;
            // ftyp comes first, then moov with mvhd nested inside it. Box writes each content
            // after its own size and type.
            byte[] movie = Box("ftyp", Encoding.ASCII.GetBytes("qt  \0\0\0\0qt  ")).Concat(Box("moov", Box("mvhd", header))).ToArray();
            foreach (string ext in new[] { ".mov", ".3gp" })
            {
                string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);
                File.WriteAllBytes(file, movie);
                var model = FileOpration.GetModelByFileImport(file, null, 0);
                // The file is deleted before the assertion, so a failure does not leave it behind.
                File.Delete(file);
                // Comparing a tuple built with ?. turns a null model into a plain mismatch instead
                // of a NullReferenceException. Two seconds at 25 fps gives 50 frames.
                Assert.Equal((MediaType.Videos, 50), (model?.Category, model?.FpsLength));
            }
        }

        private static byte[] Box(string type, byte[] content)
        {
            // The size counts the 8-byte header (4 bytes of size, 4 of type) plus the content.
            // BitConverter gives the machine's byte order, so the bytes are reversed to get the
            // big-endian order boxes use on a little-endian machine.
            byte[] size = BitConverter.GetBytes(8 + content.Length);
            Array.Reverse(size);
            return size.Concat(Encoding.ASCII.GetBytes(type)).Concat(content).ToArray();
        }
    }
}
