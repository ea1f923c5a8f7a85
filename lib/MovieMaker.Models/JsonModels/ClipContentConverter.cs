using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// Reads a clip of a project file back as the kind it was written from: a clip with SubClips
    /// is a composite (AddMultClipContent), one with IndexOld an AlertClip, any other a plain
    /// AddClipContent. Writing is left to the default serializer.
    /// </summary>
    public class ClipContentConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(AddClipContent);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject item = JObject.Load(reader);
            AddClipContent clip;
            if (item["SubClips"] != null)
            {
                clip = new AddMultClipContent();
            }
            else if (item["IndexOld"] != null)
            {
                clip = new AlertClip();
            }
            else
            {
                clip = new AddClipContent();
            }
            using (JsonReader itemReader = item.CreateReader())
            {
                serializer.Populate(itemReader, clip);
            }
            return clip;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
