/*
 * Implements ISynchronizedObjectInstanceCache in memory with two dictionaries: _items holds the
 * values, and _dependencies maps each key to the keys that depend on it. Insert first removes the
 * old entry, then records dependencies from the eviction policy before storing the value. Remove
 * cascades through those dependents, so removing a key also removes every entry inserted against
 * it. Remote removal does nothing to this single local store.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Framework.Cache;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeSynchronizedObjectInstanceCache : ISynchronizedObjectInstanceCache
    {
        private readonly Dictionary<string, object> _items;
        /// <summary>
        /// Key to the set of keys whose entries are removed whenever that key is removed.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _dependencies;

        public FakeSynchronizedObjectInstanceCache()
        {
            _dependencies = new Dictionary<string, HashSet<string>>();
            _items = new Dictionary<string, object>();
        }

        public void Clear()
        {
            _items.Clear();
            _dependencies.Clear();
        }

        public object Get(string key)
        {
            // A missing key yields null.
            _items.TryGetValue(key, out var value);
            return value;
        }

        public void Insert(string key, object value, CacheEvictionPolicy evictionPolicy)
        {
            // Clears any earlier value and its dependents, so the Add below never meets a
            // duplicate key.
            Remove(key);
            if (evictionPolicy is null)
            {
                return;
            }

            //verify items in evictionPolicy
            if (evictionPolicy.CacheKeys != null)
            {
                // A missing key ends the insert, but dependencies already recorded for earlier
                // keys remain. For keys ["a","b"] with only "a" present, a→key is recorded and
                // nothing is stored, so a later removal of "a" finds key absent and does nothing
                // more.
                foreach (var item in evictionPolicy.CacheKeys)
                {
                    //all CacheKeys should be exists, if not the item should be removed immediately
                    if (!_items.ContainsKey(item))
                    {
                        return;
                    }

                    AddDependency(key, item);
                }
            }

            if (evictionPolicy.MasterKeys != null)
            {
                // Unlike cache keys, absent master keys are created as placeholder objects, so
                // removing a master key later removes this entry.
                foreach (var item in evictionPolicy.MasterKeys ?? Enumerable.Empty<string>())
                {
                    if (!_items.ContainsKey(item))
                    {
                        _items.Add(item, new object());
                    }

                    AddDependency(key, item);
                }
            }

            _items.Add(key, value);
        }

        public void Remove(string key)
        {
            // Only a key that was actually present cascades. Because an already removed key fails
            // this check, the recursion stops even when dependencies loop back.
            if (_items.Remove(key) && _dependencies.TryGetValue(key, out var dependents))
            {
                _dependencies.Remove(key);
                foreach (var dependent in dependents)
                {
                    Remove(dependent);
                }
                _dependencies.Remove(key);
            }
        }

        public void RemoveLocal(string key)
        {
            Remove(key);
        }

        public void RemoveRemote(string key)
        {
        }

        public IObjectInstanceCache ObjectInstanceCache => this;

        /// <summary>
        /// Exposes the live dictionary, so writes through it skip dependency tracking.
        /// </summary>
        public IDictionary<string, object> Items => _items;

        public FailureRecoveryAction SynchronizationFailedStrategy { get; set; }

        /// <summary>
        /// Records fromKey as a dependent of toKey; the HashSet ignores repeats.
        /// </summary>
        private void AddDependency(string fromKey, string toKey)
        {
            if (!_dependencies.TryGetValue(toKey, out var dependents))
            {
                dependents = new HashSet<string>();
                _dependencies.Add(toKey, dependents);
            }

            dependents.Add(fromKey);
        }
    }
}
