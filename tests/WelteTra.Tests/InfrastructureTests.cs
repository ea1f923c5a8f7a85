/*
 * Checks that ViewModelFactory builds a view model by resolving its constructor parameters from
 * ServiceCollection.Current. A registered type is passed as its registered instance, and a type
 * with no registration is passed as null instead of failing the build.
 */
using MovieMaker.DependencyInjection;
using MovieMaker.MVVM;
using Xunit;

namespace WelteTra.Tests
{
    public class InfrastructureTests
    {
        public interface IRegisteredService
        {
        }

        public interface IMissingService
        {
        }

        private class RegisteredService : IRegisteredService
        {
        }

        private class ServiceVM : ViewModelBase
        {
            public ServiceVM(IRegisteredService registered, IMissingService missing)
            {
                Registered = registered;
                Missing = missing;
            }

            public IRegisteredService Registered { get; }

            public IMissingService Missing { get; }
        }

        [Fact]
        public void ViewModelFactory_ResolvesRegisteredServicesAndPassesNullForMissing()
        {
            var service = new RegisteredService();
            // The registration goes into the process-wide collection, so it outlives this test.
            ServiceCollection.Current.Add(typeof(IRegisteredService), service);

            var vm = (ServiceVM)ViewModelFactory.Create(typeof(ServiceVM));

            Assert.Same(service, vm.Registered);
            Assert.Null(vm.Missing);
        }
    }
}
