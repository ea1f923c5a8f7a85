using System;
using System.Linq;
using MovieMaker.DependencyInjection;

namespace MovieMaker.MVVM
{
    /// <summary>
    /// Creates the view model of a MetroView.
    /// </summary>
    public static class ViewModelFactory
    {
        /// <summary>
        /// Calls the public constructor of vmType with the most parameters (the type itself may be
        /// internal), each parameter resolved from the application services; a service that is
        /// not registered is passed as null.
        /// </summary>
        public static object Create(Type vmType)
        {
            var ctor = vmType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var args = ctor.GetParameters()
                .Select(p => ServiceCollection.Current.GetService(p.ParameterType))
                .ToArray();
            return ctor.Invoke(args);
        }
    }
}
