using System;

namespace MVVMLight.Messaging
{
    /// <summary>Messenger.Default with a TimeLineTokenType token (note Send takes the token first).</summary>
    public static class MessengerHelper
    {
        public static void Register<T>(object recipient, TimeLineTokenType token, Action<T> action)
        {
            Messenger.Default.Register(recipient, token, action);
        }

        public static void Send<T>(TimeLineTokenType token, T message)
        {
            Messenger.Default.Send(message, token);
        }
    }
}
