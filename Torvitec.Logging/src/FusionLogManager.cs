/*
 * Keeps one process-wide ILogFactory, starting with a TraceLoggerFactory, and tells subscribers
 * when it is replaced. Adding a Changed handler calls it at once with the current factory. Each
 * later assignment of a different instance calls every registered handler in subscription order,
 * and Reset goes through that same setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Torvitec.Logging
{
    public class FusionLogManager
    {
        private static readonly List<Action<ILogFactory>> ChangedHandlers = new List<Action<ILogFactory>>();

        public static event Action<ILogFactory> Changed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ChangedHandlers.Add(value);
                value(Current);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ChangedHandlers.Remove(value);
            }
        }

        private static readonly ILogFactory Default = new TraceLoggerFactory();
        private static ILogFactory current = Default;

        public static ILogFactory Current
        {
            get { return current; }
            set
            {
                if(value == null)
                    throw new InvalidOperationException(string.Format("Cannot set current ILogFactory to null! If you want to disable logging completely, you can set Current to an instance of NullLoggerFactory."));

                // Assigning the instance that is already current returns here without notifying
                // handlers.
                if(ReferenceEquals(value, current))
                    return;

                current = value;

                // Loops over a copy, so a handler may subscribe or unsubscribe while it is being
                // notified.
                ChangedHandlers.ToList().ForEach(h => h(value));
            }
        }

        public static void Reset()
        {
            Current = Default;
        }
    }
}
