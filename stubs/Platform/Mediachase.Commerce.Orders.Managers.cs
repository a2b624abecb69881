// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Orders.Managers, written from how src/ uses them.
using System.Linq;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders.Dto;

namespace Mediachase.Commerce.Orders.Managers
{
    public static class PaymentManager
    {
        public static PaymentMethodDto GetPaymentMethods(string languageId)
        {
            return ServiceLocator.Current.GetInstance<PaymentMethodDto>();
        }
    }

    // The shipping methods of the platform are kept in one dataset.
    public static class ShippingManager
    {
        public static ShippingMethodDto GetShippingMethodsByMarket(string marketId, bool returnInactive)
        {
            var stored = ServiceLocator.Current.GetInstance<ShippingMethodDto>();
            var result = new ShippingMethodDto();
            foreach (var market in stored.MarketShippingMethods.Where(m => m.MarketId == marketId))
            {
                foreach (var method in stored.ShippingMethod.Where(m => m.ShippingMethodId == market.ShippingMethodId && (returnInactive || m.IsActive)))
                {
                    result.ShippingMethod.ImportRow(method);
                }
            }
            return result;
        }

        public static void SaveShipping(ShippingMethodDto dto)
        {
            ServiceLocator.Current.GetInstance<ShippingMethodDto>().Merge(dto);
        }
    }
}
