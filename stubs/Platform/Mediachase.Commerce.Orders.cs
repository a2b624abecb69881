// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Orders, written from how src/ uses them.
using System;
using EPiServer.Commerce.Order;
using Mediachase.Commerce;

namespace Mediachase.Commerce.Orders
{
    public class Shipment : IShipment
    {
        public Guid ShippingMethodId { get; set; }
        public string ShippingMethodName { get; set; }
        public string ShippingAddressId { get; set; }
        public string CreatorId { get; set; }
        public DateTime Created { get; set; }
        public string WarehouseCode { get; set; }
        IOrderAddress IShipment.ShippingAddress { get; set; }
    }

    public class ShippingRate
    {
        public ShippingRate(Guid id, string name, Money money)
        {
            Id = id;
            Name = name;
            Money = money;
        }

        public Guid Id { get; }
        public string Name { get; }
        public Money Money { get; }
    }

    public interface IShippingGateway
    {
        ShippingRate GetRate(IMarket market, Guid methodId, Shipment shipment, ref string message);
    }

    public enum TaxType
    {
        SalesTax = 1,
        ShippingTax = 2
    }
}
