// Stand-in for Microsoft.Practices.CompositeUI.EventBroker (not served by any registry here): the
// attribute that marks a package method as the handler of a host event topic.
using System;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic) { Topic = topic; }
        public string Topic { get; }
    }
}
