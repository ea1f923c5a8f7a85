using System.Collections.Generic;
using System.Linq;
using MovieMaker.Common.Base;
using MovieMaker.Common.Configs;

namespace WelteTra.Modules.ExportModule
{
    /// <summary>
    /// The export settings: a video encoder, one of its resolutions and a bitrate of that
    /// resolution's qualities. Starts from the current type item and bitrate item.
    /// </summary>
    public class ExportSettingVM : ViewModelBase
    {
        private ExportConfigVideoDecoder _selectedVideoDecoder;
        private VideoDecoderResolution _selectedResolution;
        private ExportConfigDecoderItem _selectedDecoderBit;
        private List<VideoDecoderResolution> _resolutions = new List<VideoDecoderResolution>();
        private List<ExportConfigDecoderItem> _decoderBits = new List<ExportConfigDecoderItem>();

        public ExportSettingVM(List<ExportConfigVideoDecoder> videoDecoders, TypeItem typeItem, ExportConfigDecoderItem decoderItem)
        {
            VideoDecoders = videoDecoders;
            SelectedVideoDecoder = videoDecoders.FirstOrDefault(t => t.Name == typeItem.VideoDecoder)
                ?? videoDecoders.FirstOrDefault(t => t.IsDefault)
                ?? videoDecoders.FirstOrDefault();
            SelectedResolution = Resolutions.FirstOrDefault(t => t.value == typeItem.Resolution) ?? SelectedResolution;
            if (decoderItem != null && DecoderBits.Contains(decoderItem))
            {
                SelectedDecoderBit = decoderItem;
            }
        }

        public List<ExportConfigVideoDecoder> VideoDecoders { get; private set; }

        public List<VideoDecoderResolution> Resolutions
        {
            get { return _resolutions; }
            private set { SetProperty(ref _resolutions, value); }
        }

        /// <summary>The bitrates of all qualities of the selected resolution.</summary>
        public List<ExportConfigDecoderItem> DecoderBits
        {
            get { return _decoderBits; }
            private set { SetProperty(ref _decoderBits, value); }
        }

        /// <summary>A new encoder offers its resolutions and selects the first.</summary>
        public ExportConfigVideoDecoder SelectedVideoDecoder
        {
            get { return _selectedVideoDecoder; }
            set
            {
                if (SetProperty(ref _selectedVideoDecoder, value))
                {
                    Resolutions = value?.Resolutions ?? new List<VideoDecoderResolution>();
                    SelectedResolution = Resolutions.FirstOrDefault();
                }
            }
        }

        /// <summary>A new resolution offers its bitrates and selects the default one of its default quality.</summary>
        public VideoDecoderResolution SelectedResolution
        {
            get { return _selectedResolution; }
            set
            {
                if (SetProperty(ref _selectedResolution, value))
                {
                    var qualities = value?.Qualities ?? new List<ExportConfigQuality>();
                    DecoderBits = qualities.SelectMany(t => t.Items).ToList();
                    SelectedDecoderBit = qualities.FirstOrDefault(t => t.IsDefault)?.Items.FirstOrDefault(t => t.IsDefault)
                        ?? DecoderBits.FirstOrDefault();
                }
            }
        }

        public ExportConfigDecoderItem SelectedDecoderBit
        {
            get { return _selectedDecoderBit; }
            set { SetProperty(ref _selectedDecoderBit, value); }
        }

        /// <summary>
        /// The quality level of the selected bitrate: its quality compared with the resolution's
        /// default quality (qualities are listed from low to high). "low" below the default,
        /// "high" above it, otherwise "normal".
        /// </summary>
        public string GetQualityName()
        {
            var qualities = SelectedResolution?.Qualities ?? new List<ExportConfigQuality>();
            int selected = qualities.FindIndex(t => t.Items.Contains(SelectedDecoderBit));
            int normal = qualities.FindIndex(t => t.IsDefault);
            if (selected < 0 || normal < 0 || selected == normal)
            {
                return "normal";
            }
            return selected < normal ? "low" : "high";
        }
    }
}
