namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// An export run: the timeline's MLT file (XmlFile) rendered to FileName with these encoders.
    /// </summary>
    public class ExportMovieContent
    {
        public string FileName { get; set; }

        public string QulityLevel { get; set; }

        public AudioContent Audio { get; set; }

        public VideoContent Video { get; set; }

        public string XmlFile { get; set; }
    }

    /// <summary>
    /// Audio encoder settings; BitRate in kbit/s.
    /// </summary>
    public class AudioContent
    {
        public int Channel { get; set; }

        public string Encoder { get; set; }

        public int SampleRate { get; set; }

        public string BitRate { get; set; }
    }

    /// <summary>
    /// Video encoder settings; BitRate in kbit/s.
    /// </summary>
    public class VideoContent
    {
        public string Encoder { get; set; }

        public string Width { get; set; }

        public string Height { get; set; }

        public string FrameRate { get; set; }

        public string BitRate { get; set; }
    }
}
