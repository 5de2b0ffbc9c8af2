// Stand-in for MVVM Light (GalaSoft.MvvmLight), which no package registry here serves.
// Only the members that iSMP3 Configurator calls, written from its callers.
using System;

namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// A message that carries a notification string.
    /// </summary>
    public class NotificationMessage
    {
        public NotificationMessage(string notification)
        {
            this.Notification = notification;
        }

        public string Notification { get; private set; }
    }

    /// <summary>
    /// A notification message with a sender and a callback that the recipient may execute.
    /// </summary>
    public class NotificationMessageAction<TCallbackParameter> : NotificationMessage
    {
        private readonly Action<TCallbackParameter> callback;

        public NotificationMessageAction(object sender, string notification, Action<TCallbackParameter> callback)
            : base(notification)
        {
            this.Sender = sender;
            this.callback = callback;
        }

        public object Sender { get; private set; }

        public void Execute(TCallbackParameter parameter)
        {
            if (this.callback != null)
                this.callback(parameter);
        }
    }
}
