// Stand-in part of the ZennoVex.Nimbus driver framework: the node every driver object derives
// from (the driver itself, repeated capabilities and their collections), with the driver's lock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace ZennoVex.Nimbus
{
    /// <summary>
    /// Holds the one reentrant monitor of a driver session.
    /// </summary>
    internal sealed class NodeSynchronizer
    {
        private readonly object _lockObject = new object();

        internal object LockObject
        {
            get { return _lockObject; }
        }
    }

    public abstract class DriverNode
    {
        internal DriverNode Parent { get; set; }

        /// <summary>
        /// The driver at the top of the node chain.
        /// </summary>
        internal Driver Root
        {
            get
            {
                DriverNode node = this;
                while (node.Parent != null)
                {
                    node = node.Parent;
                }
                return (Driver)node;
            }
        }

        internal NodeSynchronizer Synchronizer
        {
            get { return Root.DriverSynchronizer; }
        }

        /// <summary>
        /// Enters the driver's monitor; disposing the result leaves it.
        /// </summary>
        protected IDisposable AcquireLock()
        {
            return new MonitorLock(Synchronizer.LockObject);
        }

        protected void CheckDisposed()
        {
            Driver root = Root;
            if (root.IsClosed)
            {
                throw new ObjectDisposedException(root.GetType().Name);
            }
        }

        internal virtual void InitNode()
        {
        }

        /// <summary>
        /// True when the two values differ only by rounding.
        /// </summary>
        public static bool AlmostEqual(double a, double b)
        {
            if (a == b)
            {
                return true;
            }
            double scale = Math.Max(Math.Abs(a), Math.Abs(b));
            return Math.Abs(a - b) <= scale * 1e-12;
        }

        private sealed class MonitorLock : IDisposable
        {
            private object _lockObject;

            internal MonitorLock(object lockObject)
            {
                Monitor.Enter(lockObject);
                _lockObject = lockObject;
            }

            public void Dispose()
            {
                if (_lockObject != null)
                {
                    Monitor.Exit(_lockObject);
                    _lockObject = null;
                }
            }
        }
    }

    public abstract class RepCap : DriverNode
    {
        protected RepCap()
        {
        }

        public string Name { get; internal set; }
    }

    /// <summary>
    /// A collection-style repeated capability. Its names come from GetDynamicRepCapNames on first
    /// use, one T per name.
    /// </summary>
    public abstract class RepCapCollection<T> : DriverNode, IEnumerable<T> where T : RepCap, new()
    {
        private readonly string _repCapName;
        private List<T> _items;

        protected RepCapCollection(DriverNode parent, string repCapName)
        {
            Parent = parent;
            _repCapName = repCapName;
        }

        protected virtual void GetDynamicRepCapNames(string repCapName, IList<string> physicalNames)
        {
        }

        private List<T> Items
        {
            get
            {
                if (_items == null)
                {
                    List<string> names = new List<string>();
                    GetDynamicRepCapNames(_repCapName, names);
                    List<T> items = new List<T>();
                    foreach (string name in names)
                    {
                        T item = new T();
                        item.Name = name;
                        item.Parent = this;
                        items.Add(item);
                    }
                    _items = items;
                }
                return _items;
            }
        }

        public T this[string name]
        {
            get
            {
                foreach (T item in Items)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                throw new ArgumentException(String.Format("Unknown {0} name '{1}'.", _repCapName, name), "name");
            }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
