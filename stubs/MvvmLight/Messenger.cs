// Stand-in for MVVM Light (GalaSoft.MvvmLight), which no package registry here serves.
// Only the members that iSMP3 Configurator calls, written from its callers.
using System;
using System.Collections.Generic;

namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// Hands messages from senders to the recipients registered for their type.
    /// </summary>
    public class Messenger
    {
        private class Registration
        {
            public object Recipient;
            public Type MessageType;
            public bool ReceiveDerivedMessagesToo;
            public Delegate Action;
        }

        private static readonly Messenger defaultInstance = new Messenger();
        private readonly List<Registration> registrations = new List<Registration>();

        public static Messenger Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Registers the recipient for messages of exactly the type TMessage.
        /// </summary>
        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            Register(recipient, false, action);
        }

        /// <summary>
        /// Registers the recipient for messages of the type TMessage and, if asked, of types derived from it.
        /// </summary>
        public void Register<TMessage>(object recipient, bool receiveDerivedMessagesToo, Action<TMessage> action)
        {
            lock (this.registrations)
            {
                this.registrations.Add(new Registration
                {
                    Recipient = recipient,
                    MessageType = typeof(TMessage),
                    ReceiveDerivedMessagesToo = receiveDerivedMessagesToo,
                    Action = action
                });
            }
        }

        /// <summary>
        /// Removes every registration of the recipient.
        /// </summary>
        public void Unregister(object recipient)
        {
            lock (this.registrations)
            {
                this.registrations.RemoveAll(r => r.Recipient == recipient);
            }
        }

        /// <summary>
        /// Sends the message to every recipient registered for its type.
        /// </summary>
        public void Send<TMessage>(TMessage message)
        {
            Deliver(message, null);
        }

        /// <summary>
        /// Sends the message only to the recipients of the type TTarget registered for its type.
        /// </summary>
        public void Send<TMessage, TTarget>(TMessage message)
        {
            Deliver(message, typeof(TTarget));
        }

        private void Deliver<TMessage>(TMessage message, Type targetType)
        {
            List<Registration> receivers;
            lock (this.registrations)
            {
                receivers = this.registrations.FindAll(r =>
                    (r.MessageType == typeof(TMessage)
                     || (r.ReceiveDerivedMessagesToo && r.MessageType.IsAssignableFrom(typeof(TMessage))))
                    && (targetType == null || targetType.IsInstanceOfType(r.Recipient)));
            }
            // Action<in T> is contravariant: an action for a base type takes the derived message.
            foreach (Registration r in receivers)
            {
                ((Action<TMessage>)r.Action)(message);
            }
        }
    }
}
