using System.Collections.Generic;
using MovieMaker.Models.JsonModels;

namespace MovieMaker.Models.PropertyEffects
{
    /// <summary>
    /// Colour, LUT, rotate and flip settings of a clip, with the filters that apply them.
    /// Contrast, Saturation and Brightness are slider positions (-100..100).
    /// </summary>
    public class EffectAttributeModel
    {
        public float Contrast { get; set; }

        public float Saturation { get; set; }

        public float Brightness { get; set; }

        /// <summary>Display name of the LUT in use.</summary>
        public string LUT3D { get; set; }

        public List<object> LUTS { get; set; } = new List<object>();

        /// <summary>Orientation of the clip now (see RotateFlipStateManager).</summary>
        public List<MyPoint> CurrentState { get; set; }

        /// <summary>Orientation of the clip's media.</summary>
        public List<MyPoint> OriginalState { get; set; }

        public bool FlipH { get; set; }

        public bool FlipV { get; set; }

        public AddFilterContent LutFilter { get; set; }

        /// <summary>The brightness/contrast/saturation filter.</summary>
        public AddFilterContent FilterBsc { get; set; }

        public AddFilterContent FilterFlipH { get; set; }

        public AddFilterContent FilterFlipV { get; set; }

        public AddFilterContent FilterRotate { get; set; }
    }
}
