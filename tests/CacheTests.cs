/*
 * Tests two caches. One stores nothing, so every read-through runs its factory. The other keeps
 * entries and evicts any whose eviction policy names a removed cache key or master key.
 */
using EPiServer.Framework.Cache;
using Xunit;

namespace EPiServer.TestTools.Tests
{
    public class CacheTests
    {
        [Fact]
        public void NoCachingInstanceCache_KeepsNothingAndReadsThroughEveryTime()
        {
            var cache = new NoCachingInstanceCache();
            var reads = 0;
            cache.Insert("key", "value", null);

            Assert.Null(cache.Get("key"));
            // Nothing was kept, so both calls run the factory and reads ends at 2.
            cache.ReadThrough("key", () => (object)++reads, null);
            cache.ReadThrough("key", () => (object)++reads, null);
            Assert.Equal(2, reads);
        }

        [Fact]
        public void NonRemoteSynchronizedObjectInstanceCache_StoresAndEvictsDependents()
        {
            var cache = new NonRemoteSynchronizedObjectInstanceCache();
            // The policy depends on a key that is not in the cache, so the entry is never stored
            // and Get returns null.
            cache.Insert("missing-dependency", 1, new CacheEvictionPolicy(new[] { "absent" }));
            Assert.Null(cache.Get("missing-dependency"));

            cache.Insert("parent", 1, null);
            cache.Insert("child", 2, new CacheEvictionPolicy(new[] { "parent" }));
            cache.Insert("grouped", 3, new CacheEvictionPolicy(null, new[] { "master" }));
            Assert.Equal(2, cache.Get("child"));
            Assert.Equal(3, cache.Get("grouped"));

            // Removing parent evicts child, and removing the master key evicts grouped, even
            // though master was never inserted.
            cache.Remove("parent");
            cache.RemoveLocal("master");
            Assert.Null(cache.Get("child"));
            Assert.Null(cache.Get("grouped"));

            cache.Insert("other", 4, null);
            cache.Clear();
            Assert.Null(cache.Get("other"));
        }
    }
}
