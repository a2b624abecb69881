// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Order, written from how src/ uses them.
using System;
using System.Collections.Generic;
using Mediachase.Commerce;
using Mediachase.Commerce.Orders;

namespace EPiServer.Commerce.Order
{
    public interface IOrderGroup
    {
    }

    public interface ICart : IOrderGroup
    {
    }

    public interface IPurchaseOrder : IOrderGroup
    {
        string OrderNumber { get; set; }
        DateTime? ExpirationDate { get; set; }
        ICollection<IReturnOrderForm> ReturnForms { get; }
    }

    public interface IOrderForm
    {
        IEnumerable<ILineItem> GetAllLineItems();
    }

    public interface IReturnOrderForm : IOrderForm
    {
    }

    public interface ILineItem
    {
        string Code { get; }
        decimal PlacedPrice { get; }
        decimal Quantity { get; }
        decimal EntryDiscountValue { get; set; }
        decimal OrderDiscountValue { get; set; }
    }

    public interface IReturnLineItem : ILineItem
    {
        int? OriginalLineItemId { get; set; }
        string ReturnReason { get; set; }
    }

    public interface IOrderAddress
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        string City { get; set; }
        string CountryCode { get; set; }
        string RegionName { get; set; }
        string PostalCode { get; set; }
    }

    public interface IShipment
    {
        IOrderAddress ShippingAddress { get; set; }
        Guid ShippingMethodId { get; set; }
    }

    public interface IPayment
    {
    }

    public interface ICreditCardPayment : IPayment
    {
    }

    public interface IOrderNote
    {
        DateTime Created { get; set; }
        Guid CustomerId { get; set; }
        string Detail { get; set; }
        int? LineItemId { get; set; }
        int? OrderNoteId { get; set; }
        string Title { get; set; }
        string Type { get; set; }
    }

    public enum OrderActivityEvent
    {
    }

    public interface IOrderActivity : IOrderNote
    {
        OrderActivityEvent EventType { get; set; }
        string Channel { get; set; }
        string EventSource { get; set; }
    }

    public interface ITaxValue
    {
        double Percentage { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        TaxType TaxType { get; set; }
    }

    public interface IOrderGroupBuilder
    {
    }

    public interface IOrderGroupFactory
    {
        IOrderGroupBuilder BuilderFor(IOrderGroup orderGroup);
        ICreditCardPayment CreateCardPayment(IOrderGroup orderGroup);
        ILineItem CreateLineItem(string code, IOrderGroup orderGroup);
        IOrderAddress CreateOrderAddress(IOrderGroup orderGroup);
        IOrderForm CreateOrderForm(IOrderGroup orderGroup);
        IOrderNote CreateOrderNote(IOrderGroup orderGroup);
        IPayment CreatePayment(IOrderGroup orderGroup);
        IPayment CreatePayment(IOrderGroup orderGroup, Type paymentType);
        IShipment CreateShipment(IOrderGroup orderGroup);
        ITaxValue CreateTaxValue(IOrderGroup orderGroup);
    }

    public interface IOrderGroupCalculator
    {
    }

    /// <summary>
    /// This stub has no members; the platform's OrderGroupCalculator works out an order group's
    /// totals.
    /// </summary>
    public class OrderGroupCalculator : IOrderGroupCalculator
    {
    }

    public interface IShippingPlugin
    {
        ShippingRate GetRate(IMarket market, Guid methodId, IShipment shipment, ref string message);
    }

    public class OrderReference
    {
        public OrderReference(int orderGroupId, string name, Guid customerId, Type orderType)
        {
            OrderGroupId = orderGroupId;
            Name = name;
            CustomerId = customerId;
            OrderType = orderType;
        }

        public int OrderGroupId { get; }
        public string Name { get; }
        public Guid CustomerId { get; }
        public Type OrderType { get; }
    }

    public static class IOrderGroupExtensions
    {
        /// <summary>
        /// The name is ignored here; the platform's extension gives the new address that value as
        /// its Id.
        /// </summary>
        public static IOrderAddress CreateOrderAddress(this IOrderGroup orderGroup, IOrderGroupFactory orderGroupFactory, string name)
        {
            return orderGroupFactory.CreateOrderAddress(orderGroup);
        }

        public static IShipment CreateShipment(this IOrderGroup orderGroup, IOrderGroupFactory orderGroupFactory)
        {
            return orderGroupFactory.CreateShipment(orderGroup);
        }
    }
}
