using System;
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace MovieMaker.DependencyInjection
{
    /// <summary>A registry of singleton services, keyed by service type.</summary>
    public interface IServiceCollection
    {
        void Add(Type serviceType, object instance);
    }

    /// <summary>The process's service registry: live (later registrations are seen at once) and thread-safe.</summary>
    public sealed class ServiceCollection : IServiceCollection
    {
        private readonly ConcurrentDictionary<Type, object> m_services = new ConcurrentDictionary<Type, object>();

        private ServiceCollection()
        {
        }

        public static ServiceCollection Current { get; } = new ServiceCollection();

        public void Add(Type serviceType, object instance)
        {
            m_services[serviceType] = instance;
        }

        /// <summary>The instance registered for serviceType, or null.</summary>
        public object GetService(Type serviceType)
        {
            object instance;
            return m_services.TryGetValue(serviceType, out instance) ? instance : null;
        }
    }

    public static class ServiceCollectionServiceExtensions
    {
        /// <summary>Registers instance under TService (a later registration replaces it).</summary>
        public static IServiceCollection AddSingleton<TService>(this IServiceCollection services, TService instance) where TService : class
        {
            services.Add(typeof(TService), instance);
            return services;
        }
    }

    public static class ApplicationServiceExtensions
    {
        /// <summary>
        /// The service registered for T in the process registry, or null when none is. The
        /// receiver (the Application, or any object of its dispatcher) only marks the call site.
        /// </summary>
        public static T GetService<T>(this DispatcherObject app) where T : class
        {
            return ServiceCollection.Current.GetService(typeof(T)) as T;
        }
    }
}
