/*
 * Cache that keeps nothing: inserts and removals are ignored and Get always returns null, so every
 * lookup goes back to its source.
 */
using System;
using EPiServer.Framework.Cache;

namespace EPiServer.TestTools
{
    internal class NoCachingInstanceCache : ISynchronizedObjectInstanceCache
    {
        public void RemoveLocal(string key)
        {
        }

        public void RemoveRemote(string key)
        {
        }

        public FailureRecoveryAction SynchronizationFailedStrategy { get; set; }

        public IObjectInstanceCache ObjectInstanceCache => this;

        public void Insert(string key, object value, CacheEvictionPolicy evictionPolicy)
        {
        }

        public object Get(string key)
        {
            return null;
        }

        public void Remove(string key)
        {
        }

        public void Clear()
        {
        }

        public T ReadThrough<T>(string key, Func<T> readValue, Func<CacheEvictionPolicy> evictionPolicy) where T : class
        {
            // Calls readValue on every call and never invokes the eviction policy factory, since
            // there is nothing to store.
            return readValue();
        }
    }
}
