/*
 * Registered as both IShippingPlugin and IShippingGateway, and quotes a fixed rate of 100 USD for
 * any market, method and shipment while leaving message unchanged.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Orders;

namespace EPiServer.Commerce.TestTools.Fakes
{
    [ServiceConfiguration(typeof(IShippingPlugin))]
    [ServiceConfiguration(typeof(IShippingGateway))]
    public class FakeShippingGateway : IShippingPlugin, IShippingGateway
    {
        public ShippingRate GetRate(IMarket market, System.Guid methodId, IShipment shipment, ref string message)
        {
            return new ShippingRate(methodId, "FakeShippingGateway", new Money(100, Currency.USD));
        }

        /// <summary>
        /// Delegates to the IShipment overload, so both interfaces return the same rate.
        /// </summary>
        public ShippingRate GetRate(IMarket market, System.Guid methodId, Shipment shipment, ref string message)
        {
            return GetRate(market, methodId, (IShipment) shipment, ref message);
        }
    }
}
