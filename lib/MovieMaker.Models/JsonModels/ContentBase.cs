namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// Common part of the timeline contents (clips, sub clips, filters, transitions). In and Out
    /// are frame numbers written as text, as the engine takes them.
    /// </summary>
    public class ContentBase
    {
        public string ID { get; set; }

        public string In { get; set; }

        public string Out { get; set; }

        public string TrackID { get; set; }

        /// <summary>The material the content was made from.</summary>
        public MaterialModel RawModel { get; set; }
    }
}
