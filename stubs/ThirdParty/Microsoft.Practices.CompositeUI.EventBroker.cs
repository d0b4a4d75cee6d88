// Stand-in for Microsoft.Practices.CompositeUI.EventBroker (not served by any registry here): the
// attribute that marks a package method as the handler of a host event topic, and the broker that
// calls the subscribed methods when the host fires a topic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic) { Topic = topic; }
        public string Topic { get; }
    }
}

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    /// <summary>Calls the [EventSubscription] methods of the registered subscribers.</summary>
    public class EventBroker
    {
        public static readonly EventBroker Instance = new EventBroker();
        private readonly List<(string Topic, object Subscriber, MethodInfo Method)> subscriptions = new List<(string, object, MethodInfo)>();

        /// <summary>Subscribes the object's methods; a package loaded again replaces its earlier instance.</summary>
        public void Register(object subscriber)
        {
            subscriptions.RemoveAll(s => s.Subscriber.GetType() == subscriber.GetType());
            foreach (var method in subscriber.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                foreach (var attribute in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true).Cast<EventSubscriptionAttribute>())
                    subscriptions.Add((attribute.Topic, subscriber, method));
        }

        /// <summary>Calls each subscriber of the topic; an exception a subscriber throws reaches the caller.</summary>
        public void Fire(string topic, object sender, EventArgs args)
        {
            foreach (var s in subscriptions.Where(s => string.Equals(s.Topic, topic, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                try { s.Method.Invoke(s.Subscriber, new[] { sender, args }); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }
}
