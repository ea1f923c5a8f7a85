using System;
using System.Windows.Input;
using MovieMaker.Bridge;
using MovieMaker.Bridge.Models;
using MovieMaker.Models.Base;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.MVVM;
using MVVMLight.Messaging;

namespace MovieMaker.RegistModule
{
    /// <summary>
    /// The licence-key entry. The key is checked by the licence server (Register.RegisterKey): an
    /// accepted key raises Registered and the shell refreshes its name and register menu
    /// (UpdateAppName); a refused one is reported in Message.
    /// </summary>
    public class LicenseKeyWindowVM : ViewModelBase
    {
        public const string InvalidKeyMessage = "The licence key is not valid.";

        private string _LicenseKey;
        private string _Message;

        public LicenseKeyWindowVM()
        {
            RegisterCommand = new CommandBase(DoRegister);
        }

        public string LicenseKey
        {
            get { return _LicenseKey; }
            set { SetProperty(ref _LicenseKey, value); }
        }

        public string Message
        {
            get { return _Message; }
            set { SetProperty(ref _Message, value); }
        }

        public ICommand RegisterCommand { get; }

        /// <summary>
        /// Raised when the licence server accepts the key.
        /// </summary>
        public event EventHandler Registered;

        private void DoRegister(object param)
        {
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "Register.RegisterKey", Data = LicenseKey })?.Data as RegisterResponseEntity;
            if (response == null || !response.IsRegister)
            {
                Message = InvalidKeyMessage;
                return;
            }
            Messenger.Default.Send(true, MessageTokenType.UpdateAppName);
            Registered?.Invoke(this, EventArgs.Empty);
        }
    }
}
