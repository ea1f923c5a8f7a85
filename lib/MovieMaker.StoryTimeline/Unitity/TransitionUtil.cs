using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.EnumType;

namespace MovieMaker.StoryTimeline.Unitity
{
    /// <summary>
    /// Builds the transition between two neighbouring clips from the timeline layout.
    /// </summary>
    public static class TransitionUtil
    {
        /// <summary>
        /// Frame rate of the engine profile (atsc_450p_25).
        /// </summary>
        private const double FramesPerSecond = 25;

        /// <summary>
        /// The transition from clipA to clipB lasting durationSeconds. In is the part in frames
        /// before the cut (at the start of clipB) and Out the part after it: PREFIX puts it all
        /// before the cut, POSTFIX all after it, OVERLAP splits it (1 s gives In 12 and Out 13).
        /// Index_A and Index_B are the clips' places on their tracks in data.
        /// </summary>
        public static AddTransitionContent CreateTransitionContent(AddClipContent clipA, AddClipContent clipB,
            TransitionType mode, MaterialModel raw, double durationSeconds, TimelineOptData data)
        {
            int frames = (int)Math.Round(durationSeconds * FramesPerSecond);
            int inFrames;
            switch (mode)
            {
                case TransitionType.PREFIX:
                    inFrames = frames;
                    break;
                case TransitionType.POSTFIX:
                    inFrames = 0;
                    break;
                default:
                    inFrames = frames / 2;
                    break;
            }
            int outFrames = frames - inFrames;

            var property = new Dictionary<object, object>();
            foreach (var element in raw.EffectJson)
            {
                property.Add(element.Key, element.Value);
            }

            return new AddTransitionContent
            {
                ID = Guid.NewGuid().ToString("n"),
                ClipAID = clipA.ID,
                ClipBID = clipB.ID,
                TrackID_A = clipA.TrackID,
                TrackID_B = clipB.TrackID,
                Index_A = IndexOnTrack(clipA, data),
                Index_B = IndexOnTrack(clipB, data),
                In = inFrames.ToString(CultureInfo.InvariantCulture),
                Out = outFrames.ToString(CultureInfo.InvariantCulture),
                BeginTime = clipB.Start - inFrames,
                EndTime = clipB.Start + outFrames,
                Duration = durationSeconds,
                TransitionType = mode,
                TrackType = TransitionCategory.Video,
                Title = raw.EffectName,
                RawModel = raw,
                Property = property
            };
        }

        private static int IndexOnTrack(AddClipContent clip, TimelineOptData data)
        {
            return data.Logs._videos.Count(c => c.TrackID == clip.TrackID && c.Start < clip.Start);
        }
    }
}
