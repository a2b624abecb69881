/*
 * In-process cache for tests that keeps values in one dictionary and records which entries depend
 * on which keys, so removing a key also removes its dependents. Remote removal does nothing. Every
 * read and write locks on the value dictionary, and that same lock guards the dependency map.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Framework.Cache;

namespace EPiServer.TestTools
{
    internal class NonRemoteSynchronizedObjectInstanceCache : ISynchronizedObjectInstanceCache
    {
        private IDictionary<string, object> _cache = new Dictionary<string, object>();
        private IDictionary<string, HashSet<string>> _dependencies = new Dictionary<string, HashSet<string>>();

        public IObjectInstanceCache ObjectInstanceCache => this;

        /// <summary>
        /// Same as Remove, dependents included.
        /// </summary>
        public void RemoveLocal(string key)
        {
            Remove(key);
        }

        public void RemoveRemote(string key)
        {
        }

        public void Clear()
        {
            lock (_cache)
            {
                _cache.Clear();
                _dependencies.Clear();
            }
        }

        public void Insert(string key, object value, CacheEvictionPolicy evictionPolicy)
        {
            lock (_cache)
            {
                // Every CacheKeys entry must already be cached; if any is missing, the value is
                // not stored and no dependency is recorded.
                foreach (var cacheKey in evictionPolicy?.CacheKeys ?? Enumerable.Empty<string>())
                {
                    if (!_cache.ContainsKey(cacheKey))
                    {
                        return;
                    }
                }
                foreach (var cacheKey in evictionPolicy?.CacheKeys ?? Enumerable.Empty<string>())
                {
                    AddDependency(cacheKey, key);
                }
                // Master keys need not exist, because AddDependency stores a placeholder object
                // for them. Example: Insert("b", v, policy with master key "m") leaves "m" and "b"
                // cached, and Remove("m") then drops "b" as well.
                foreach (var masterKey in evictionPolicy?.MasterKeys ?? Enumerable.Empty<string>())
                {
                    AddDependency(masterKey, key);
                }
                // Replacing a key keeps the dependents recorded for it earlier, so removing it
                // later still cascades to them.
                if (_cache.ContainsKey(key))
                {
                    _cache.Remove(key);
                }
                _cache.Add(key, value);
            }
        }

        public object Get(string key)
        {
            lock (_cache)
            {
                return _cache.TryGetValue(key, out var value) ? value : null;
            }
        }

        public void Remove(string key)
        {
            lock (_cache)
            {
                // Dependents go first and recursively, so chains cascade; the lock is re-entrant
                // on the same thread, so the nested calls do not block.
                if (_dependencies.TryGetValue(key, out var dependencies))
                {
                    foreach (var dependentKey in dependencies)
                    {
                        Remove(dependentKey);
                    }
                    _dependencies.Remove(key);
                }
                _cache.Remove(key);
            }
        }

        public FailureRecoveryAction SynchronizationFailedStrategy { get; set; }

        private void AddDependency(string dependencyKey, string key)
        {
            if (!_cache.ContainsKey(dependencyKey))
            {
                _cache.Add(dependencyKey, new object());
            }
            if (!_dependencies.TryGetValue(dependencyKey, out var keys))
            {
                keys = new HashSet<string>();
                _dependencies.Add(dependencyKey, keys);
            }
            keys.Add(key);
        }
    }
}
