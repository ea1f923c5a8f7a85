using System.Collections.Generic;

namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// A filter on a clip. Property holds the engine's filter properties ("gain", "resource", ...).
    /// </summary>
    public class AddFilterContent : ContentBase
    {
        public string Title { get; set; }

        /// <summary>Position of the clip the filter is on.</summary>
        public int Index { get; set; }

        public Dictionary<object, object> Property { get; set; }

        public int BeginTime { get; set; }

        public int EndTime { get; set; }

        /// <summary>Track of the clip; a lower index is an upper layer.</summary>
        public int TrackIndex { get; set; }
    }

    /// <summary>
    /// Removes the filter FilterID from the clip at Index on TrackID.
    /// </summary>
    public class DeleteFilterContent
    {
        public string FilterID { get; set; }

        public int Index { get; set; }

        public string TrackID { get; set; }
    }

    /// <summary>
    /// The filters of a project's operation log.
    /// </summary>
    public class TrackFilters : List<AddFilterContent>
    {
    }

    /// <summary>
    /// Volume of an audio clip ("1" is the original level).
    /// </summary>
    public class VolumeProperty
    {
        public string Gain { get; set; }
    }
}
