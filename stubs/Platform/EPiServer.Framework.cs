// A plain stand-in of the platform's types in the namespace EPiServer.Framework, written from how src/ uses them.
using System;
using System.Collections.Generic;

namespace EPiServer.Framework
{
    public static class Validator
    {
        public static void ThrowIfNullOrEmpty(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(name + " must not be null or empty.", name);
            }
        }
    }

    public class ContextCache
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        /// <summary>
        /// One cache for all requests in this stub, unlike the platform, which keeps one per
        /// request.
        /// </summary>
        public static ContextCache Current { get; set; } = new ContextCache();

        public virtual object this[string name]
        {
            get { return _items.TryGetValue(name, out var value) ? value : null; }
            set { _items[name] = value; }
        }
    }

    public interface ITimeProvider
    {
        DateTime RequestTime { get; set; }
        DateTime UtcNow { get; }
        DateTime Now { get; set; }
        void Reset();
    }
}
