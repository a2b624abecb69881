// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Catalog.Managers, written from how src/ uses them.
namespace Mediachase.Commerce.Catalog.Managers
{
    public class CatalogEntryResponseGroup
    {
        public CatalogEntryResponseGroup(ResponseGroup responseGroup)
        {
        }

        public enum ResponseGroup
        {
            CatalogEntryFull,
            ProductMedium
        }
    }

    public class CatalogNodeResponseGroup
    {
        public CatalogNodeResponseGroup(ResponseGroup responseGroup)
        {
        }

        public enum ResponseGroup
        {
            Full
        }
    }
}
