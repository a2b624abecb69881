/*
 * Exposes the internal catalog data helper's CreateDataCommand through a public static class for
 * test code.
 */
using Mediachase.Data.Provider;
using CatalogDataHelperInternal = Mediachase.Commerce.Catalog.Internal.CatalogDataHelper;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public static class CatalogDataHelper
    {
        public static DataCommand CreateDataCommand()
        {
            return CatalogDataHelperInternal.CreateDataCommand();
        }
    }
}
