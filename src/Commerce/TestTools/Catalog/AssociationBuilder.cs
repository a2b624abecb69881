/*
 * Creates a catalog association for one catalog entry through the catalog system taken from the
 * service locator, then links other entries to it, and keeps the resulting DTO. CreateAssociation
 * saves twice: first the association row alone, then again with entry-association rows that
 * reference that row's id.
 */
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using System.Linq;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.ServiceLocation;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class AssociationBuilder
    {
        private readonly ICatalogSystem _catalogSystem;
        public AssociationBuilder()
        {
            _catalogSystem = ServiceLocator.Current.GetInstance<ICatalogSystem>();
        }
        public CatalogAssociationDto Association { get; private set; }

        public int CatalogAssociationId
        {
            get
            {
                // Reads Association, so CreateAssociation must run first; gives 0 when the DTO
                // holds no association row.
                if (Association.CatalogAssociation.Count > 0)
                {
                    return Association.CatalogAssociation.First().CatalogAssociationId;
                }
                return 0;
            }
        }

        public AssociationBuilder CreateAssociation(int catalogEntryId, string name, params int[] associatedIds)
        {
            Association = new CatalogAssociationDto();
            Association.CatalogAssociation.ImportRow(DefaultObjects.CreateCatalogAssociationRow(catalogEntryId, name));
            // The rows added below use the CatalogAssociationId read from the association row
            // after this first save.
            _catalogSystem.SaveCatalogAssociation(Association);

            var association = Association.CatalogAssociation.First();
            // With no associatedIds, the association is saved without any linked entries.
            foreach (var associatedId in associatedIds)
            {
                Association.CatalogEntryAssociation.ImportRow(DefaultObjects.CreateCatalogEntryAssociationRow(association.CatalogAssociationId, catalogEntryId, associatedId));
            }
            _catalogSystem.SaveCatalogAssociation(Association);
            return this;
        }
    }
}
