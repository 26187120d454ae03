using System;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Per-thread call context keyed by managed thread id. Contexts live in a shared static cache
    /// and are evicted after 20 seconds without access, so properties from a thread are not kept
    /// indefinitely.
    /// </summary>
    public class Context : IDisposable
    {
        /// <summary>
        /// Get the current Context for this thread.
        /// </summary>
        public static Context Current
        {
            get
            {
                Context rtnContext = null;
                Context cacheContext = null;
                // Thread ids can be reused after a thread ends, so a new thread with the same id
                // gets the earlier context if it has not yet expired.
                var name = Thread.CurrentThread.ManagedThreadId.ToString();
                try
                {
                    cacheContext = (Context)ContextCache.Get(name);
                    // Get and Set are separate calls, so two first accesses racing on one thread
                    // id is not possible, but each thread creates its own context on first use.
                    if (cacheContext == null)
                    {
                        cacheContext = new Context(name);
                        ContextCache.Set(name, cacheContext, ContextCachePolicy);
                    }
                    rtnContext = cacheContext;
                    // Clearing the local marks ownership as handed to the cache; the finally block
                    // disposes the new context only if caching it threw.
                    cacheContext = null;
                }
                finally
                {
                    if (cacheContext != null)
                    {
                        cacheContext.Dispose();
                        cacheContext = null;
                    }
                }
                return rtnContext;
            }
        }
        private MemoryCache Cache;
        private bool _disposed;
        private CacheItemPolicy CachePolicy = new CacheItemPolicy();
        private Context(string name)
        {
            // Each context owns its own MemoryCache named after the thread id.
            Cache = new MemoryCache(name);
            // Each property expires 20 seconds after it was last read or set, independently of the
            // context's own expiry.
            CachePolicy.SlidingExpiration = TimeSpan.FromSeconds(20);
        }

	    public void SetProperty(string name, object value)
	    {
            // Setting an existing name replaces the value and restarts its sliding expiry.
            Cache.Set(name, value, CachePolicy);
	    }

        /// <summary>
        /// Return a collection of all properties set in the current context.
        /// </summary>
        /// <returns>A collection of KeyValuePairs containing the property name as the key and the property value as the value.</returns>
        public ICollection<KeyValuePair<string, object>> GetProperties()
        {
            // A snapshot copy; later changes to the context do not show in the returned
            // collection.
            return new ReadOnlyCollection<KeyValuePair<string, object>>(Cache.ToList());
        }

	    /// <summary>
        /// Retrieve a named value from the current context.
        /// </summary>
        /// <param name="name">The name of the value within the current context.</param>
        /// <returns>An object that contains the requested value.</returns>
	    public object GetProperty(string name)
	    {
            // Returns null for an unknown or expired name.
            return Cache.Get(name);
	    }

	    /// <summary>
        /// Gets or sets the sender id in the context.
        /// </summary>
        public string SenderId { get; set; }

        /// <summary>
        /// Gets or sets the sender name in the context.
        /// </summary>
        public string SenderName { get; set; }

        /// <summary>
        /// Disposing one context with disposing true also removes it from the shared static ContextCache,
        /// so the next read of Current on its thread creates a new context.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (Cache != null)
                {
                    Cache.Dispose();
                    Cache = null;
                }
                if (disposing)
                {
                    if (ContextCache != null)
                    {
                        var key = ContextCache.Where(e => ReferenceEquals(e.Value, this)).Select(e => e.Key).FirstOrDefault();
                        if (key != null)
                        {
                            ContextCache.Remove(key);
                        }
                    }
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Context()
        {
            Dispose(false);
        }
        #region Static

        private static MemoryCache ContextCache = new MemoryCache("CurrentContexts");
        private static CacheItemPolicy ContextCachePolicy = new CacheItemPolicy() { SlidingExpiration = TimeSpan.FromSeconds(20) };
        #endregion


    }
}
