/*
 * Builds a name-to-value map of an object's public instance properties that carry [DataMember],
 * read by reflection; fields and non-public or static members are not included, even when marked.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace MovieMaker.Models.Ext
{
    public static class DataMemberExtensions
    {
        /// <summary>
        /// The object's [DataMember] properties as name (the member's Name, else the property's)
        /// to value.
        /// </summary>
        public static Dictionary<string, object> ToDictionaryByDataMember(this object model)
        {
            var result = new Dictionary<string, object>();
            foreach (var property in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var member = property.GetCustomAttribute<DataMemberAttribute>();
                if (member != null)
                {
                    // Assigning through the indexer, not Add, means two properties that map to the
                    // same name do not throw: the one read last wins.
                    result[member.Name ?? property.Name] = property.GetValue(model);
                }
            }
            return result;
        }
    }
}
