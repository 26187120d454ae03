using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using Torvitec.Communication.Rpc;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Creates the event handler objects for the generator.
    /// </summary>
    public class EventHandlerFactory
    {
        /// <summary>
        /// The type emitter used to create new classes for the events.
        /// </summary>
        private EventHandlerTypeEmitter emitter;
        /// <summary>
        /// The name of the helper.
        /// </summary>
        /// <remarks>We need it for the upcoming call to a distinct event
        /// handler helper.</remarks>
        private string helperName;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventHandlerFactory"/>
        /// class.
        /// </summary>
        /// <param name="name">The name of the event helper.</param>
        public EventHandlerFactory(string name)
        {
            // The helper name is the cache key prefix. For example, helper "Rpc" and event
            // "Changed" give the key "RpcChanged".
            helperName = name;
            // Each emitted type needs a public constructor that takes an EventInfo, because
            // handlers are created only through it.
            emitter = new EventHandlerTypeEmitter(name);
        }

        /// <summary>
        /// A collection of available event handlers.
        /// </summary>
        private static Hashtable eventHandlers = new Hashtable();

        /// <summary>
        /// Creates a new EventHandler class able to bridge events from a
        /// class to another.
        /// </summary>
        /// <param name="info">The info on which to base the event
        /// handler.</param>
        /// <returns>A new EventHandler.</returns>
        public object GetEventHandler(EventInfo info)
        {
            // Handler types live in a static table keyed by helper name followed by event name.
            // Every factory with the same helper name reuses the first type built for an event of
            // that name, and every call gets its own handler. A null info is rejected before that
            // key is formed.
            if (info == null)
                throw new ArgumentNullException("info");

            // Create a unique reference for our handler
            string key = this.helperName + info.Name;

            // Get the constructor for our handler
            ConstructorInfo constructor = (ConstructorInfo)eventHandlers[key];

            // If no handler type was available
            if (constructor == null)
            {
                constructor =
                    emitter.GetEventHandlerType(info).GetConstructor(
                    new Type[] { typeof(EventInfo)});

                // Remember our handler type for later use
                eventHandlers.Add(key, constructor);
            }

            // The parameters to use to construct our handler
            object[] initParams = new object[] { info };

            // Create and return our new handler
            return constructor.Invoke(initParams);
        }
    }
}
