/*
 * Mirrors the export XML for XmlSerializer. Each list property becomes a wrapper element named
 * after the property, holding item elements named by XmlArrayItem, and each scalar is an attribute
 * named exactly as its property. A platform type lists allowed combinations of encoders,
 * resolution, frame rate and level as strings. Video encoders nest resolutions, then qualities,
 * then bitrates, and audio encoders nest levels with channels, sample rates and bitrates.
 * HwaccelAbility and HwaccelItem carry no XML attributes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MovieMaker.Common.Configs
{
    /// <summary>
    /// The export choices: platforms with their formats, video encoders with their resolutions and
    /// qualities, and audio encoders with their levels. Read from Configs\ExportConfig.xml.
    /// </summary>
    [XmlRoot("ExportConfig")]
    public class ExportConfig
    {
        /// <summary>
        /// Each list starts empty, so a missing wrapper element leaves an empty list rather than
        /// null; XmlSerializer adds the parsed items to the existing list.
        /// </summary>
        [XmlArrayItem("Platform")]
        public List<ExportConfigPlatform> Platforms { get; set; } = new List<ExportConfigPlatform>();

        [XmlArrayItem("VideoDecoder")]
        public List<ExportConfigVideoDecoder> VideoDecoders { get; set; } = new List<ExportConfigVideoDecoder>();

        [XmlArrayItem("AudioDecoder")]
        public List<ExportConfigAudioDecoder> AudioDecoders { get; set; } = new List<ExportConfigAudioDecoder>();
    }

    public class ExportConfigPlatform
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlArrayItem("Type")]
        public List<ExportConfigPlatformType> Types { get; set; } = new List<ExportConfigPlatformType>();
    }

    public class ExportConfigPlatformType
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>File extension without the dot.</summary>
        [XmlAttribute]
        public string Format { get; set; }

        /// <summary>
        /// A missing bool attribute reads as false, so an entry is a default only where the XML
        /// says true.
        /// </summary>
        [XmlAttribute]
        public bool IsDefault { get; set; }

        [XmlArrayItem("Item")]
        public List<TypeItem> Items { get; set; } = new List<TypeItem>();
    }

    public class TypeItem
    {
        [XmlAttribute]
        public string VideoDecoder { get; set; }

        /// <summary>WIDTHxHEIGHT.</summary>
        [XmlAttribute]
        public string Resolution { get; set; }

        [XmlAttribute]
        public string AudioDecoder { get; set; }

        /// <summary>
        /// This is kept as the raw attribute string, and no number parsing happens here.
        /// </summary>
        [XmlAttribute]
        public string FameRate { get; set; }

        [XmlAttribute]
        public string Level { get; set; }
    }

    public class ExportConfigVideoDecoder
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>For a hardware entry: the name of the software encoder it replaces.</summary>
        [XmlAttribute]
        public string DecodeAccelName { get; set; }

        [XmlArrayItem("Resolution")]
        public List<VideoDecoderResolution> Resolutions { get; set; } = new List<VideoDecoderResolution>();

        [XmlAttribute]
        public bool IsHWDecode { get; set; }

        [XmlAttribute]
        public bool IsDefault { get; set; }
    }

    public class VideoDecoderResolution
    {
        /// <summary>
        /// The lowercase property name is also the XML attribute name, so renaming it changes the
        /// file format.
        /// </summary>
        [XmlAttribute]
        public string value { get; set; }

        [XmlArrayItem("Quality")]
        public List<ExportConfigQuality> Qualities { get; set; } = new List<ExportConfigQuality>();
    }

    public class ExportConfigQuality
    {
        [XmlAttribute]
        public bool IsDefault { get; set; }

        [XmlArrayItem("Item")]
        public List<ExportConfigDecoderItem> Items { get; set; } = new List<ExportConfigDecoderItem>();
    }

    /// <summary>A bitrate choice in kbit/s.</summary>
    public class ExportConfigDecoderItem
    {
        [XmlAttribute]
        public bool IsDefault { get; set; }

        /// <summary>
        /// A missing BitRate attribute reads as 0.
        /// </summary>
        [XmlAttribute]
        public int BitRate { get; set; }
    }

    public class ExportConfigAudioDecoder
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlArrayItem("Level")]
        public List<ExportConfigAudioLevel> Levels { get; set; } = new List<ExportConfigAudioLevel>();
    }

    public class ExportConfigAudioLevel
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlArrayItem("Channel")]
        public List<ExportConfigAudioChannel> Channels { get; set; } = new List<ExportConfigAudioChannel>();

        [XmlArrayItem("Samplerate")]
        public List<ExportConfigAudioSampleRate> Samplerates { get; set; } = new List<ExportConfigAudioSampleRate>();

        /// <summary>
        /// Audio bitrates reuse the video bitrate item type, so each is also a kbit/s choice with
        /// its own IsDefault flag.
        /// </summary>
        [XmlArrayItem("Bitrate")]
        public List<ExportConfigDecoderItem> Bitrates { get; set; } = new List<ExportConfigDecoderItem>();
    }

    public class ExportConfigAudioChannel
    {
        [XmlAttribute]
        public bool IsDefault { get; set; }

        /// <summary>
        /// A missing attribute reads as 0 channels.
        /// </summary>
        [XmlAttribute]
        public int Channel { get; set; }
    }

    public class ExportConfigAudioSampleRate
    {
        [XmlAttribute]
        public bool IsDefault { get; set; }

        /// <summary>
        /// A missing attribute reads as a sample rate of 0.
        /// </summary>
        [XmlAttribute]
        public int SmpRate { get; set; }
    }

    /// <summary>The hardware encoders the engine found; HwList is the same list.</summary>
    public class HwaccelAbility : IEnumerable<HwaccelItem>
    {
        public List<HwaccelItem> HwList { get; set; } = new List<HwaccelItem>();

        /// <summary>
        /// Enumerating the object walks HwList directly, so adding to HwList inside a foreach over
        /// it throws.
        /// </summary>
        public IEnumerator<HwaccelItem> GetEnumerator()
        {
            return HwList.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both walk the same list.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class HwaccelItem
    {
        public string Name { get; set; }

        /// <summary>The configured video encoder this accelerator serves.</summary>
        public string DecoderName { get; set; }

        public bool IsEnable { get; set; }
    }
}
