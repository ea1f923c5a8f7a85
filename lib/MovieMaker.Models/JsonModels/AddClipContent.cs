using System.Collections.Generic;
using MovieMaker.Models.PropertyEffects;

namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// A clip on a track.
    /// </summary>
    public class AddClipContent : ContentBase
    {
        /// <summary>Position of the clip on its track.</summary>
        public int Index { get; set; }

        public string MltService { get; set; }

        /// <summary>The media file the clip plays.</summary>
        public string Resource { get; set; }

        public string Title { get; set; }

        /// <summary>Clip kind ("VideoClip", "audio", "image", "video", "composite").</summary>
        public string Type { get; set; }

        public string BlankLength { get; set; }

        /// <summary>First frame of the clip on the timeline.</summary>
        public int Start { get; set; }

        /// <summary>Last frame of the clip on the timeline.</summary>
        public int End { get; set; }

        /// <summary>Filters attached to the clip.</summary>
        public List<AddFilterContent> EffectIds { get; set; }

        /// <summary>Colour, LUT, rotate and flip settings of the clip.</summary>
        public EffectAttributeModel AttributeInfo { get; set; }

        /// <summary>
        /// An alter command's copy of this clip, played from inPoint to outPoint at position
        /// index; it remembers this clip's position as IndexOld.
        /// </summary>
        public AlertClip ToAlterClip(string inPoint, string outPoint, int index)
        {
            return new AlertClip
            {
                ID = ID,
                In = inPoint,
                Out = outPoint,
                TrackID = TrackID,
                RawModel = RawModel,
                Index = index,
                IndexOld = Index,
                MltService = MltService,
                Resource = Resource,
                Title = Title,
                Type = Type,
                BlankLength = BlankLength,
                Start = Start,
                End = End,
                EffectIds = EffectIds,
                AttributeInfo = AttributeInfo
            };
        }
    }

    /// <summary>
    /// A clip sent with an alter command: it replaces the clip that was at IndexOld.
    /// </summary>
    public class AlertClip : AddClipContent
    {
        public int IndexOld { get; set; }
    }
}
