using MovieMaker.Models.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// One action of a batch command: {"Command": name, "Content": payload}.
    /// </summary>
    public class JsonActionBase : IAction
    {
        public JsonActionBase(MovieCommand command, object content)
        {
            Command = command;
            Content = content;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public MovieCommand Command { get; set; }

        public object Content { get; set; }
    }
}
