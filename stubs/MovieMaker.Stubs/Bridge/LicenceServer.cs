// Stand-in for the licence/registration server. It always answers "not registered": no key or
// setting makes it pass.
using System.Reflection;

namespace MovieMaker.Bridge.Models
{
    public static class LicenceServer
    {
        /// <summary>Register.IsRegister: this installation is not registered.</summary>
        public static RegisterResponseEntity IsRegister()
        {
            return new RegisterResponseEntity
            {
                IsRegister = false,
                AppName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name
            };
        }

        /// <summary>Register.RegisterKey: every key is refused; the installation stays unregistered.</summary>
        public static RegisterResponseEntity Register(string licenceKey)
        {
            return IsRegister();
        }
    }
}
