// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Catalog.Internal, written from how src/ uses them.
using EPiServer.ServiceLocation;
using Mediachase.Data.Provider;

namespace Mediachase.Commerce.Catalog.Internal
{
    public static class CatalogDataHelper
    {
        public static DataCommand CreateDataCommand()
        {
            return new DataCommand { ConnectionString = ServiceLocator.Current.GetInstance<IConnectionStringHandler>().Commerce.ConnectionString };
        }
    }
}
