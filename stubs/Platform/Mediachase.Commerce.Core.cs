// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Core, written from how src/ uses them.
using EPiServer.ServiceLocation;

namespace Mediachase.Commerce.Core
{
    public class SiteContext
    {
        public static SiteContext Current { get; } = new SiteContext();

        public Currency Currency => ServiceLocator.Current.GetInstance<ICurrentMarket>().GetCurrentMarket().DefaultCurrency;
    }
}
