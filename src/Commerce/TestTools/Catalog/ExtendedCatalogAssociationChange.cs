/*
 * Pairs a catalog association change with the content of the entry it concerns.
 */
using EPiServer.Core;
using Mediachase.Commerce.Catalog;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class ExtendedCatalogAssociationChange
    {
        public CatalogAssociationChange Change { get; set; }
        public IContent EntryContent { get; set; }
    }
}
