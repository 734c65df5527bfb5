// Stand-in for Easy.MessageHub: an in-process publish/subscribe hub. Publish is synchronous and
// reaches every handler whose message type is assignable from the published message's type; a
// handler that throws does not stop the others.
using System;
using System.Collections.Generic;

namespace Easy.MessageHub
{
    public class MessageHub
    {
        private static readonly MessageHub instance = new MessageHub();
        private readonly object subscriptionsLock = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public static MessageHub Instance
        {
            get { return instance; }
        }

        public void Subscribe<T>(Action<T> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            var subscription = new Subscription(typeof(T), message => action((T)message));
            lock (subscriptionsLock)
            {
                subscriptions.Add(subscription);
            }
        }

        public void Publish<T>(T message)
        {
            var messageType = message != null ? message.GetType() : typeof(T);
            Subscription[] current;
            lock (subscriptionsLock)
            {
                current = subscriptions.ToArray();
            }
            foreach (var subscription in current)
            {
                if (!subscription.MessageType.IsAssignableFrom(messageType))
                    continue;
                try
                {
                    subscription.Handler(message);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("MessageHub: a handler of {0} failed: {1}", subscription.MessageType.Name, e);
                }
            }
        }

        private class Subscription
        {
            public Subscription(Type messageType, Action<object> handler)
            {
                MessageType = messageType;
                Handler = handler;
            }

            public Type MessageType { get; private set; }
            public Action<object> Handler { get; private set; }
        }
    }
}
