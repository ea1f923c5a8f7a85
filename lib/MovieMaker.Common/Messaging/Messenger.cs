using GalaSoft.MvvmLight.Messaging;

namespace MVVMLight.Messaging
{
    /// <summary>
    /// The application message bus. Default is MvvmLight's GalaSoft Messenger.Default, so messages
    /// sent on either name reach the same recipients (synchronously, tokens matched by Equals).
    /// </summary>
    public static class Messenger
    {
        public static IMessenger Default
        {
            get { return GalaSoft.MvvmLight.Messaging.Messenger.Default; }
        }
    }
}
