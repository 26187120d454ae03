using System;

namespace Torvitec.Communication
{
    /// <summary>
    /// Allowed only on events, and at most once per event.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public sealed class UmsEventAttribute : Attribute
    {
        /// <summary>
        /// Gets the name of the Event this attribute is applied to.
        /// </summary>
        public string EventName { get; private set; }

        public UmsEventAttribute()
        {
            EventName = string.Empty;
        }

        /// <summary>
        /// Stored as given, so a null argument leaves the name null.
        /// </summary>
        public UmsEventAttribute(string eventName)
            : this()
        {
            EventName = eventName;
        }
    }
}
