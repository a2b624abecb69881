// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Orders, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;

namespace Mediachase.Commerce.Orders
{
    /// <summary>
    /// Only Other is declared in this stub; the platform's enum also names further payment kinds,
    /// such as credit card and invoice.
    /// </summary>
    public enum PaymentType
    {
        Other = 4
    }

    /// <summary>
    /// TaxType has no members in this stub, while the platform's enum names sales and shipping tax.
    /// </summary>
    public enum TaxType
    {
    }

    public class OrderAddress
    {
        public string Name { get; set; }
        public string ModifierId { get; set; }
        public DateTime Modified { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string RegionCode { get; set; }
        public string RegionName { get; set; }
    }

    public class LineItem
    {
        public int LineItemId { get; internal set; }
        public string Code { get; set; }
        public bool IsGift { get; set; }
        public decimal Quantity { get; set; }
        public int InventoryStatus { get; set; }
        public decimal PlacedPrice { get; set; }
        public decimal ExtendedPrice { get; set; }
    }

    public class Shipment : IShipment
    {
        // The quantity of each of the order form's line items, by its index, that this shipment carries.
        private readonly Dictionary<int, decimal> _lineItemQuantities = new Dictionary<int, decimal>();

        public int ShipmentId { get; internal set; }
        public OrderForm Parent { get; internal set; }
        public string WarehouseCode { get; set; }
        public Guid ShippingMethodId { get; set; }
        public string ShippingMethodName { get; set; }
        public string ShippingAddressId { get; set; }
        public string CreatorId { get; set; }
        public DateTime Created { get; set; }
        IOrderAddress IShipment.ShippingAddress { get; set; }

        public void AddLineItemIndex(int index, decimal quantity)
        {
            _lineItemQuantities[index] = _lineItemQuantities.GetValueOrDefault(index) + quantity;
        }

        public static decimal GetLineItemQuantity(Shipment shipment, int lineItemId)
        {
            var index = shipment.Parent.LineItems.FindIndex(i => i.LineItemId == lineItemId);
            return shipment._lineItemQuantities.GetValueOrDefault(index);
        }
    }

    public class ShipmentCollection : List<Shipment>
    {
        private readonly OrderForm _parent;

        public ShipmentCollection(OrderForm parent)
        {
            _parent = parent;
        }

        // A new shipment gets a temporary id counting down from -1 until the order group is accepted.
        public new void Add(Shipment shipment)
        {
            shipment.Parent = _parent;
            shipment.ShipmentId = shipment.ShipmentId != 0 ? shipment.ShipmentId : Math.Min(0, this.Min(s => (int?)s.ShipmentId) ?? 0) - 1;
            base.Add(shipment);
        }

        public Shipment AddNew()
        {
            var shipment = new Shipment();
            Add(shipment);
            return shipment;
        }
    }

    public class Payment
    {
        public decimal Amount { get; set; }
        public string BillingAddressId { get; set; }
        public string CustomerName { get; set; }
        public string ImplementationClass { get; set; }
        public Guid PaymentMethodId { get; set; }
        public string PaymentMethodName { get; set; }
        public PaymentType PaymentType { get; set; }
    }

    public class OtherPayment : Payment
    {
    }

    public class OrderForm
    {
        public OrderForm()
        {
            Shipments = new ShipmentCollection(this);
        }

        public string Name { get; set; }
        public string BillingAddressId { get; set; }
        public List<LineItem> LineItems { get; } = new List<LineItem>();
        public ShipmentCollection Shipments { get; }
        public List<Payment> Payments { get; } = new List<Payment>();
    }

    public class OrderFormCollection : List<OrderForm>
    {
        public OrderForm this[string name] => Find(f => f.Name == name);
    }

    public abstract class OrderGroup
    {
        protected OrderGroup(string name, Guid customerId, MarketId marketId)
        {
            Name = name;
            CustomerId = customerId;
            MarketId = marketId;
        }

        public int OrderGroupId { get; internal set; }
        public string Name { get; }
        public Guid CustomerId { get; }
        public MarketId MarketId { get; }
        public string ProviderId { get; set; }
        public Currency BillingCurrency { get; set; }
        public decimal Total { get; set; }
        public OrderFormCollection OrderForms { get; private set; } = new OrderFormCollection();
        public List<OrderAddress> OrderAddresses { get; private set; } = new List<OrderAddress>();
        internal bool IsDeleted { get; private set; }

        public void Delete()
        {
            IsDeleted = true;
        }

        // Stores the order group, giving new parts their ids, or removes it once deleted.
        public void AcceptChanges()
        {
            OrderContext.Current.Accept(this);
        }

        /// <summary>
        /// The new order group is given this group's own form and address lists rather than copies,
        /// so a change to one shows in the other; the platform stores a saved order apart from its
        /// cart.
        /// </summary>
        protected T CopyTo<T>(T orderGroup) where T : OrderGroup
        {
            orderGroup.ProviderId = ProviderId;
            orderGroup.BillingCurrency = BillingCurrency;
            orderGroup.Total = Total;
            orderGroup.OrderForms = OrderForms;
            orderGroup.OrderAddresses = OrderAddresses;
            orderGroup.AcceptChanges();
            return orderGroup;
        }
    }

    public class Cart : OrderGroup
    {
        public const string DefaultName = "Default";

        public Cart(string name, Guid customerId, MarketId marketId)
            : base(name, customerId, marketId)
        {
        }

        public PaymentPlan SaveAsPaymentPlan()
        {
            return CopyTo(new PaymentPlan(Name, CustomerId, MarketId));
        }

        public PurchaseOrder SaveAsPurchaseOrder()
        {
            return CopyTo(new PurchaseOrder(Name, CustomerId, MarketId));
        }
    }

    public class PaymentPlan : OrderGroup
    {
        public PaymentPlan(string name, Guid customerId, MarketId marketId)
            : base(name, customerId, marketId)
        {
        }
    }

    public class PurchaseOrder : OrderGroup
    {
        public PurchaseOrder(string name, Guid customerId, MarketId marketId)
            : base(name, customerId, marketId)
        {
        }
    }

    // The platform's order system in memory.
    public class OrderContext
    {
        private readonly List<OrderGroup> _orderGroups = new List<OrderGroup>();
        private int _lastId;

        public static OrderContext Current => ServiceLocator.Current.GetInstance<OrderContext>();

        public Cart GetCart(string name, Guid customerId, MarketId marketId)
        {
            return _orderGroups.OfType<Cart>().FirstOrDefault(c => c.Name == name && c.CustomerId == customerId && c.MarketId.Equals(marketId))
                ?? new Cart(name, customerId, marketId);
        }

        internal void Accept(OrderGroup orderGroup)
        {
            _orderGroups.Remove(orderGroup);
            if (orderGroup.IsDeleted)
            {
                return;
            }
            // One counter numbers order groups, line items and shipments alike in this stub, so no
            // two of them share an id, whereas the platform's database numbers each kind on its
            // own.
            orderGroup.OrderGroupId = orderGroup.OrderGroupId > 0 ? orderGroup.OrderGroupId : ++_lastId;
            foreach (var form in orderGroup.OrderForms)
            {
                form.LineItems.Where(i => i.LineItemId == 0).ToList().ForEach(i => i.LineItemId = ++_lastId);
                form.Shipments.Where(s => s.ShipmentId < 0).ToList().ForEach(s => s.ShipmentId = ++_lastId);
            }
            _orderGroups.Add(orderGroup);
        }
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
}
