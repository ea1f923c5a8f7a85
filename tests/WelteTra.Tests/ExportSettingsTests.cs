/*
 * Tests ExportSettingVM. The view model takes the encoder list, a TypeItem naming the saved
 * encoder and resolution, and an optional saved bitrate item. Each encoder holds resolutions, each
 * resolution holds quality groups of bitrate items, and one group per resolution is flagged
 * default. The tests check how the selected bitrate is named against the default group, and what
 * the selections fall back to when the encoder changes.
 */
using System.Collections.Generic;
using MovieMaker.Common.Configs;
using WelteTra.Modules.ExportModule;
using Xunit;

namespace WelteTra.Tests
{
    public class ExportSettingsTests
    {
        /// <summary>
        /// Builds a bitrate item. The flag marks the item chosen by default within its group.
        /// </summary>
        private static ExportConfigDecoderItem Bit(int rate, bool isDefault = false)
        {
            return new ExportConfigDecoderItem { BitRate = rate, IsDefault = isDefault };
        }

        [Fact]
        public void QualityNameComparesTheSelectedBitrateWithTheDefaultQuality()
        {
            var low = Bit(2000);
            var normal = Bit(5000, true);
            var high = Bit(8000);
            var hd = new VideoDecoderResolution
            {
                value = "1280x720",
                Qualities = new List<ExportConfigQuality>
                {
                    new ExportConfigQuality { Items = { low } },
                    new ExportConfigQuality { IsDefault = true, Items = { normal } },
                    new ExportConfigQuality { Items = { high } }
                }
            };
            var x264 = new ExportConfigVideoDecoder { Name = "libx264", Resolutions = { hd } };
            // high is passed as the saved bitrate, so the view model must keep it selected instead
            // of falling back to a default.
            var vm = new ExportSettingVM(new List<ExportConfigVideoDecoder> { x264 }, new TypeItem { VideoDecoder = "libx264", Resolution = "1280x720" }, high);

            Assert.Same(high, vm.SelectedDecoderBit);
            // The names compare the selected bitrate with the default group's 5000: 8000 gives
            // high, 2000 gives low and 5000 itself gives normal.
            Assert.Equal("high", vm.GetQualityName());
            vm.SelectedDecoderBit = low;
            Assert.Equal("low", vm.GetQualityName());
            vm.SelectedDecoderBit = normal;
            Assert.Equal("normal", vm.GetQualityName());
        }

        [Fact]
        public void ChangingTheEncoderSelectsItsFirstResolutionAndDefaultBitrate()
        {
            var fullHd = new VideoDecoderResolution { value = "1920x1080", Qualities = { new ExportConfigQuality { IsDefault = true, Items = { Bit(8000, true) } } } };
            var hwBit = Bit(6000, true);
            var hwHd = new VideoDecoderResolution { value = "1280x720", Qualities = { new ExportConfigQuality { Items = { Bit(3000) } }, new ExportConfigQuality { IsDefault = true, Items = { Bit(4000), hwBit } } } };
            var x264 = new ExportConfigVideoDecoder { Name = "libx264", Resolutions = { fullHd } };
            var hw = new ExportConfigVideoDecoder { Name = "h264_hw", DecodeAccelName = "libx264", IsHWDecode = true, Resolutions = { hwHd } };
            // The start selection is libx264 at 1920x1080, with no saved bitrate.
            var vm = new ExportSettingVM(new List<ExportConfigVideoDecoder> { x264, hw }, new TypeItem { VideoDecoder = "libx264", Resolution = "1920x1080" }, null);

            // Switching encoders must replace the resolution and bitrate that belonged to libx264.
            vm.SelectedVideoDecoder = hw;

            // hw has a single resolution, so that one becomes the selection.
            Assert.Same(hwHd, vm.SelectedResolution);
            // DecoderBits gathers the items of every quality group of the resolution: 1 + 2 = 3.
            Assert.Equal(3, vm.DecoderBits.Count);
            // The flagged item of the default group, 6000, is chosen, not that group's first item,
            // 4000.
            Assert.Same(hwBit, vm.SelectedDecoderBit);
        }
    }
}
