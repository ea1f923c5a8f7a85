using System.Runtime.Serialization;

namespace MovieMaker.Models.PropertyEffects
{
    /// <summary>
    /// The engine's 3D LUT filter: Title is the filter, the data members are its properties.
    /// </summary>
    [DataContract]
    public class Lut3dModel
    {
        public string Title
        {
            get { return "avfilter.lut3d"; }
        }

        /// <summary>The .cube file.</summary>
        [DataMember(Name = "av.file")]
        public string AvFile { get; set; }
    }
}
