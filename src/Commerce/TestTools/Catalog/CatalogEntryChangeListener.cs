/*
 * Lets tests watch catalog entry change notifications. The listener is gated by a static Enable
 * flag, can run a one-shot callback, and reports the entry id of each change without storing
 * anything. The processor registers as a change processor for string items, holds one such
 * listener, and accepts every batch without doing any work on it.
 */
using System;
using System.Collections.Generic;
using EPiServer.Events.ChangeNotification;
using EPiServer.ServiceLocation;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class CatalogEntryChangeListener : IChangeListener<Mediachase.Commerce.Catalog.CatalogEntryChange, string>
    {
        /// <summary>
        /// Static, so it switches every instance, including the one created by
        /// CatalogEntryChangeProcessor.
        /// </summary>
        public static bool Enable;
        public System.Action OnNotifyChange { get; set; }

        public IEnumerable<string> NotifyChange(Mediachase.Commerce.Catalog.CatalogEntryChange before, Mediachase.Commerce.Catalog.CatalogEntryChange after)
        {
            if (!Enable)
            {
                return new List<string>();
            }

            // The callback runs once, on the first enabled notification, and is cleared so later
            // changes do not repeat it.
            if (OnNotifyChange != null)
            {
                OnNotifyChange();
                OnNotifyChange = null;
            }
            // Reports the after entry's id, or the before one when after is null, for instance
            // when an entry is removed.
            return new[] { (after ?? before).CatalogEntryId.ToString() };
        }
    }

    [ServiceConfiguration(typeof(IChangeProcessor<string>))]
    public class CatalogEntryChangeProcessor : IChangeProcessor<string>
    {
        public CatalogEntryChangeProcessor()
        {
            // Holds a single listener created here; tests reach it through Listeners or steer it
            // with the static Enable flag.
            Listeners = new[] { new CatalogEntryChangeListener() };
        }

        /// <summary>
        /// Every batch is reported as processed, so items are never retried.
        /// </summary>
        public bool ProcessItems(IEnumerable<string> items, System.Threading.CancellationToken cancellationToken)
        {
            return true;
        }

        public IEnumerable<IChangeListener> Listeners { get; set; }

        public int MaxBatchSize
        {
            get { return 100; }
        }

        public int MaxRetryCount
        {
            get { return 100; }
        }

        public string Name
        {
            get { return "test"; }
        }

        public Guid ProcessorId
        {
            get { return new Guid("B5C2B82C-0D03-4AA3-8BA6-670CC46D29DF"); }
        }

        public bool RecoverConsistency(IRecoveryContext recoveryContext)
        {
            return true;
        }

        public TimeSpan RetryInterval
        {
            get { return TimeSpan.FromSeconds(0); }
        }
    }
}
