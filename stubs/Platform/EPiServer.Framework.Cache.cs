// A plain stand-in of the platform's types in the namespace EPiServer.Framework.Cache, written from how src/ uses them.
using System.Collections.Generic;

namespace EPiServer.Framework.Cache
{
    public interface IObjectInstanceCache
    {
        void Insert(string key, object value, CacheEvictionPolicy evictionPolicy);
        object Get(string key);
        void Remove(string key);
        void Clear();
    }

    public interface ISynchronizedObjectInstanceCache : IObjectInstanceCache
    {
        void RemoveLocal(string key);
        void RemoveRemote(string key);
        FailureRecoveryAction SynchronizationFailedStrategy { get; set; }
        IObjectInstanceCache ObjectInstanceCache { get; }
    }

    /// <summary>
    /// This stub's policy keeps only dependency keys; unlike the platform's, it has no expiration
    /// time or timeout type.
    /// </summary>
    public class CacheEvictionPolicy
    {
        public CacheEvictionPolicy(IEnumerable<string> cacheKeys = null, IEnumerable<string> masterKeys = null)
        {
            CacheKeys = cacheKeys;
            MasterKeys = masterKeys;
        }

        public IEnumerable<string> CacheKeys { get; }
        public IEnumerable<string> MasterKeys { get; }
    }

    public enum FailureRecoveryAction
    {
    }
}
