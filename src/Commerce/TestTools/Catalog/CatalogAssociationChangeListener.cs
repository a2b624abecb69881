/*
 * Records catalog association changes raised by the change notification system, so integration
 * tests can check which associations changed and which entries they belong to. The listener does
 * nothing until the static Enable flag is set. For each change it can run a one-shot callback,
 * then stores the before/after pair along with the loaded entry content. It returns the entry id
 * as the item to process. The processor is registered as a change processor for string items and
 * holds its own listener instance, accepting every batch without doing any work on it.
 */
using System;
using System.Collections.Generic;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Core;
using EPiServer.Events.ChangeNotification;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class CatalogAssociationChangeListener : IChangeListener<CatalogAssociationChange, string>
    {
        private readonly IContentLoader _contentLoader;
        private readonly ReferenceConverter _referenceConverter;

        /// <summary>
        /// Static, so one switch turns on or off every instance, including the one the processor
        /// creates.
        /// </summary>
        public static bool Enable;
        /// <summary>
        /// One-shot hook: run on the first enabled notification and then cleared.
        /// </summary>
        public System.Action OnNotifyChange { get; set; }

        /// <summary>
        /// Each pair is (before, after) in notification order. A side's Change is null when that
        /// side was null, and then no EntryContent is loaded for it.
        /// </summary>
        private readonly List<Tuple<ExtendedCatalogAssociationChange, ExtendedCatalogAssociationChange>> _notifiedChanges =
            new List<Tuple<ExtendedCatalogAssociationChange, ExtendedCatalogAssociationChange>>();

        public CatalogAssociationChangeListener(IContentLoader contentLoader, ReferenceConverter referenceConverter)
        {
            _contentLoader = contentLoader;
            _referenceConverter = referenceConverter;
        }

        public CatalogAssociationChangeListener()
            : this(ServiceLocator.Current.GetInstance<IContentLoader>(), ServiceLocator.Current.GetInstance<ReferenceConverter>())
        {
        }

        public List<Tuple<ExtendedCatalogAssociationChange, ExtendedCatalogAssociationChange>> NotifiedChanges
        {
            get { return _notifiedChanges; }
        }

        public IEnumerable<string> NotifyChange(CatalogAssociationChange before, CatalogAssociationChange after)
        {
            // When disabled, nothing is recorded and no items are returned.
            if (!Enable)
            {
                return new List<string>();
            }

            if (OnNotifyChange != null)
            {
                OnNotifyChange();
                OnNotifyChange = null;
            }

            var extendedBefore = new ExtendedCatalogAssociationChange {Change = before};
            if (before != null)
            {
                var reference = _referenceConverter.GetContentLink(before.CatalogEntryId, CatalogContentType.CatalogEntry, 0);
                extendedBefore.EntryContent = _contentLoader.Get<IContent>(reference);
            }

            var extendedAfter = new ExtendedCatalogAssociationChange {Change = after};
            if (after != null)
            {
                var reference = _referenceConverter.GetContentLink(after.CatalogEntryId, CatalogContentType.CatalogEntry, 0);
                extendedAfter.EntryContent = _contentLoader.Get<IContent>(reference);
            }

            _notifiedChanges.Add(new Tuple<ExtendedCatalogAssociationChange, ExtendedCatalogAssociationChange>(extendedBefore, extendedAfter));
            // Uses the entry id from after, falling back to before when after is null; this throws
            // if both are null.
            return new[] { (after ?? before).CatalogEntryId.ToString() };
        }
    }

    [ServiceConfiguration(typeof(IChangeProcessor<string>))]
    public class CatalogAssociationChangeProcessor : IChangeProcessor<string>
    {
        public CatalogAssociationChangeProcessor()
        {
            // Builds its own listener through the parameterless constructor, so that listener gets
            // its services from the service locator.
            Listeners = new[] { new CatalogAssociationChangeListener() };
        }

        public bool ProcessItems(IEnumerable<string> items, System.Threading.CancellationToken cancellationToken)
        {
            // Accepts every batch unchanged; the test value lies in the listener's side effects.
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
            get { return new Guid("77CD77D0-6CB6-4D22-9206-7DE28C1DF797"); }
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
