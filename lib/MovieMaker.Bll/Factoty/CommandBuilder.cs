using System.Collections.Generic;
using MovieMaker.Models;
using MovieMaker.Models.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace MovieMaker.Bll.Factoty
{
    /// <summary>
    /// Builds the engine's JSON command text: {"Command": name, "Content": payload}, and for a
    /// batch {"Command": "multi_action", "Actions": [...]} with the actions in list order.
    /// </summary>
    public static class CommandBuilder
    {
        public const string MultiActionCommand = "multi_action";

        private static readonly JsonSerializer _Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() }
        });

        public static string BuildCommand(MovieCommand command)
        {
            return BuildCommand(command, null);
        }

        /// <summary>
        /// A null or empty-string content sends the command without a payload.
        /// </summary>
        public static string BuildCommand(MovieCommand command, object content)
        {
            var json = new JObject { ["Command"] = command.ToString() };
            if (content != null && !(content is string text && text.Length == 0))
            {
                json["Content"] = JToken.FromObject(content, _Serializer);
            }
            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// An empty or missing list gives "" (nothing to send).
        /// </summary>
        public static string BuildMultActionCommand(List<IAction> actions)
        {
            if (actions == null || actions.Count == 0)
            {
                return string.Empty;
            }
            var json = new JObject
            {
                ["Command"] = MultiActionCommand,
                ["Actions"] = JArray.FromObject(actions, _Serializer)
            };
            return json.ToString(Formatting.None);
        }
    }
}
