using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Reflection;

namespace MovieMaker.Config
{
    /// <summary>
    /// Process-wide cache of typed config objects. A config type's writable string properties are
    /// read from the app settings of the same names on first request.
    /// </summary>
    public class CachedConfigContext
    {
        private readonly ConcurrentDictionary<Type, object> m_cache = new ConcurrentDictionary<Type, object>();

        private CachedConfigContext()
        {
        }

        public static CachedConfigContext Current { get; } = new CachedConfigContext();

        /// <summary>The config of type T; null when none of its settings is configured.</summary>
        public T Get<T>() where T : class, new()
        {
            return m_cache.GetOrAdd(typeof(T), t => Load<T>()) as T;
        }

        private static T Load<T>() where T : class, new()
        {
            var config = new T();
            bool found = false;
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string value = ConfigurationManager.AppSettings[property.Name];
                if (property.PropertyType == typeof(string) && property.CanWrite && value != null)
                {
                    property.SetValue(config, value);
                    found = true;
                }
            }
            return found ? config : null;
        }
    }

    /// <summary>The user's settings, resolved through the application services.</summary>
    public interface IUserConfig
    {
    }
}
