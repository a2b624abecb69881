/*
 * In-memory ContextCache for tests that keeps values in a dictionary with case-insensitive keys,
 * so "Key" and "key" address one entry.
 */
using System;
using System.Collections.Generic;

namespace EPiServer.Framework.TestTools
{
    internal class TestContextCache : ContextCache
    {
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public override object this[string name]
        {
            get
            {
                object val;
                // A missing name leaves val null, so reads never throw.
                _cache.TryGetValue(name, out val);
                return val;
            }
            set
            {
                // Assigning null removes the entry instead of storing null; either way a later
                // read returns null.
                if (value == null)
                {
                    if (_cache.ContainsKey(name))
                    {
                        _cache.Remove(name);
                    }
                    return;
                }
                _cache[name] = value;
            }
        }
    }
}
