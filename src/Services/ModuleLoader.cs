using System.Linq;
using MovieMaker.DependencyInjection;
using MovieMaker.Infrastructure.Attributes;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.MVVM;

namespace WelteTra.Services
{
    /// <summary>
    /// Starts the shell's modules: registers a region manager and the navigation service for the
    /// shell, then creates every module of the program that has a [Setup] constructor, with its
    /// services, and initializes them in SortIndex order, which adds their menu buttons.
    /// </summary>
    public static class ModuleLoader
    {
        public static void Load(IShellView shell)
        {
            var regionManager = new RegionManager();
            ServiceCollection.Current.AddSingleton<IRegionManager>(regionManager);
            ServiceCollection.Current.AddSingleton<INavigationService>(new NavigationService(shell, regionManager));

            var modules = typeof(ModuleLoader).Assembly.GetTypes()
                .Where(t => typeof(IModule).IsAssignableFrom(t) && t.GetConstructors().Any(c => c.IsDefined(typeof(SetupAttribute), false)))
                .Select(t => (IModule)ViewModelFactory.Create(t))
                .OrderBy(m => m.SortIndex)
                .ToList();
            modules.ForEach(m => m.Initialize());
        }
    }
}
