using System.Collections.Generic;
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

        private class SampleVM : ViewModelBase
        {
            private bool m_isBusy;

            public bool IsBusy
            {
                get => m_isBusy;
                set => Changed = SetProperty(ref m_isBusy, value);
            }

            public bool Changed { get; private set; }

            public void RaiseIsBusy()
            {
                OnPropertyChanged(() => IsBusy);
            }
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
        public void SetProperty_RaisesForTheCallerOnlyOnChange()
        {
            var vm = new SampleVM();
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            vm.IsBusy = false;
            Assert.False(vm.Changed);
            Assert.Empty(raised);

            vm.IsBusy = true;
            Assert.True(vm.Changed);
            Assert.Equal(new[] { "IsBusy" }, raised);

            vm.RaiseIsBusy();
            Assert.Equal(new[] { "IsBusy", "IsBusy" }, raised);
        }

        [Fact]
        public void ViewModelFactory_ResolvesRegisteredServicesAndPassesNullForMissing()
        {
            var service = new RegisteredService();
            ServiceCollection.Current.Add(typeof(IRegisteredService), service);

            var vm = (ServiceVM)ViewModelFactory.Create(typeof(ServiceVM));

            Assert.Same(service, vm.Registered);
            Assert.Null(vm.Missing);
        }
    }
}
