/*
 * Builds and fills a commerce cart for tests through chained calls, pulling every service it needs
 * from the service locator when it is constructed. The constructor loads or creates the cart for a
 * customer, name and market. AddEntry turns catalog entries into priced line items and merges them
 * by code. When the vNext workflow switch is on, it also places them on shipments. The shipment,
 * address and payment methods then decorate the cart. SaveCart, RemoveCart or
 * SaveAsPurchaseOrder/SaveAsPaymentPlan finish it, and Cart and LineItems stay readable for
 * assertions throughout.
 */
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Core;
using Mediachase.Commerce.Core.Features;
using Mediachase.Commerce.Extensions;
using Mediachase.Commerce.Inventory;
using Mediachase.Commerce.InventoryService;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Dto;
using Mediachase.Commerce.Orders.Managers;
using Mediachase.Commerce.Pricing;
using Mediachase.Commerce.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class CartBuilder
    {
        private readonly ReferenceConverter _referenceConverter;
        private readonly IContentLoader _contentLoader;
        private readonly IPriceService _priceService;
        private readonly ICurrentMarket _currentMarket;
        private readonly IFeatureSwitch _featureSwitch;
        private readonly IInventoryService _inventoryService;
        private readonly EPiServer.Commerce.Order.IOrderGroupCalculator _orderGroupCalculator;
        private readonly ICatalogSystem _catalogSystem;
        private readonly EPiServer.Commerce.Catalog.Linking.IRelationRepository _relationRepository;
        private readonly IContentLanguageAccessor _languageResolver;
        /// <summary>
        /// Static, so the payment method table is loaded once and shared by every CartBuilder in
        /// the process.
        /// </summary>
        private static PaymentMethodDto _paymentMethodDto;

        /// <summary>
        /// Set once by the constructor; every builder method reads and changes this same cart.
        /// </summary>
        public Cart Cart { get; private set; }

        /// <summary>
        /// Row for the "Pay By Phone" method among the methods loaded for language "en"; LINQ First
        /// throws InvalidOperationException if no method has that name, so the test database must
        /// contain it.
        /// </summary>
        public static PaymentMethodDto.PaymentMethodRow GenericPaymentMethod
        {
            get
            {
                if (_paymentMethodDto == null)
                {
                    _paymentMethodDto = PaymentManager.GetPaymentMethods("en");
                }
                return _paymentMethodDto.PaymentMethod.First(x => x.Name.Equals("Pay By Phone"));
            }
        }

        /// <summary>
        /// Uses the current principal's contact id, the default cart name and the current market's
        /// id.
        /// </summary>
        public CartBuilder()
            : this(PrincipalInfo.CurrentPrincipal.GetContactId(),
                  Cart.DefaultName,
                  ServiceLocator.Current.GetInstance<ICurrentMarket>().GetCurrentMarket().MarketId)
        {
        }

        public CartBuilder(Guid customerId)
            : this(customerId, Cart.DefaultName, ServiceLocator.Current.GetInstance<ICurrentMarket>().GetCurrentMarket().MarketId)
        {
        }

        public CartBuilder(Guid customerId, string name)
            : this(customerId, name, ServiceLocator.Current.GetInstance<ICurrentMarket>().GetCurrentMarket().MarketId)
        {
        }

        /// <summary>
        /// Creates cart for current user if logged in, otherwise with guest id.
        /// </summary>
        public CartBuilder(string name)
            : this(PrincipalInfo.CurrentPrincipal.GetContactId(),
                  name,
                  ServiceLocator.Current.GetInstance<ICurrentMarket>().GetCurrentMarket().MarketId)
        {
        }

        /// <summary>
        /// Main constructor: every other constructor ends here, so all services and the cart exist
        /// before any builder method runs.
        /// </summary>
        public CartBuilder(Guid customerId, string name, MarketId marketId)
        {
            _referenceConverter = ServiceLocator.Current.GetInstance<ReferenceConverter>();
            _contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();
            _priceService = ServiceLocator.Current.GetInstance<IPriceService>();
            _currentMarket = ServiceLocator.Current.GetInstance<ICurrentMarket>();
            _featureSwitch = ServiceLocator.Current.GetInstance<IFeatureSwitch>();
            _inventoryService = ServiceLocator.Current.GetInstance<IInventoryService>();
            _orderGroupCalculator = ServiceLocator.Current.GetInstance<Commerce.Order.IOrderGroupCalculator>();
            _catalogSystem = ServiceLocator.Current.GetInstance<ICatalogSystem>();
            _relationRepository = ServiceLocator.Current.GetInstance<EPiServer.Commerce.Catalog.Linking.IRelationRepository>();
            _languageResolver = ServiceLocator.Current.GetInstance<IContentLanguageAccessor>();

            // Loads or creates the cart for this name, customer and market; the result is kept in
            // Cart for the builder's lifetime.
            Cart = OrderContext.Current.GetCart(name, customerId, marketId);
            Cart.ProviderId = "FrontEnd";
            // Looks the order form up by the cart name and adds one with that name if it is
            // missing. Later steps mostly use OrderForms[0], so with a new cart that form is the
            // one they fill.
            var orderForm = Cart.OrderForms[name];
            if (orderForm == null)
            {
                orderForm = new OrderForm { Name = name };
                Cart.OrderForms.Add(orderForm);
            }
        }

        /// <summary>
        /// Add entry/entries to shopping cart and changes it to newly created one that should be saved with SaveCart method
        /// </summary>
        public CartBuilder AddEntry(EntryContentBase entry, decimal quantity = 1.0m, bool fixedQuantity = false, string warehouseCode = "")
        {
            // Wraps the single entry and quantity in one-element arrays so the array overload
            // handles both paths; the line item it returns is dropped so calls can chain.
            AddEntry(new EntryContentBase[] { entry }, new[] { quantity }, fixedQuantity, warehouseCode);
            return this;
        }

        /// <summary>
        /// Requires quantity to have at least as many items as entries, paired by index. Returns
        /// the line item touched last, either new or merged.
        /// </summary>
        private LineItem AddEntry(EntryContentBase[] entries, decimal[] quantity, bool fixedQuantity, string warehouseCode)
        {
            var addedLineItem = (LineItem)null;

            // The billing currency follows the site currency, the same currency CreateLineItem
            // uses to look up prices.
            Cart.BillingCurrency = SiteContext.Current.Currency;
            OrderForm orderForm;
            if (Cart.OrderForms.Count == 0)
            {
                orderForm = new OrderForm { Name = Cart.Name };
                Cart.OrderForms.Add(orderForm);
            }
            else
            {
                orderForm = Cart.OrderForms[0];
            }

            // Create new Line Item for each entry
            for (int i = 0; i < entries.Count(); i++)
            {
                var entry = entries[i];
                var lineItem = CreateLineItem(entry, quantity[i], warehouseCode);
                // check if this code does not exist in cart
                bool exists = false;

                foreach (LineItem item in orderForm.LineItems)
                {
                    // Merges with an existing non-gift line of the same code. If fixedQuantity is
                    // set, the new quantity replaces the old one; otherwise it is added. Example:
                    // 2 in cart plus 3 gives 5, or 3 when fixed.
                    if (item.Code == lineItem.Code && !item.IsGift)
                    {
                        // Update the existing line item with the same code
                        item.Quantity = (fixedQuantity) ? lineItem.Quantity : (item.Quantity + lineItem.Quantity);
                        item.InventoryStatus = lineItem.InventoryStatus;
                        addedLineItem = item;
                        exists = true;
                        break;
                    }
                }
                // If new line item with this code
                if (!exists)
                {
                    orderForm.LineItems.Add(lineItem);
                    addedLineItem = lineItem;
                }
            }

            // Need to submit changes
            Cart.AcceptChanges();

            //for vNext:
            if (_featureSwitch.IsVNextWorkflowEnabled())
            {
                for (var i = 0; i < entries.Count(); i++)
                {
                    // Every line item whose code matches the entry is allocated here, gift lines
                    // included, because this loop does not check IsGift.
                    for (var j = 0; j < orderForm.LineItems.Count; j++)
                    {
                        var item = orderForm.LineItems[j];
                        if (item.Code == entries[i].Code)
                        {
                            decimal quantityToDecrease;
                            // With a fixed quantity, only the difference from what the first
                            // shipment already holds is allocated. Example: target 3 with 5
                            // already shipped passes -2; otherwise the full added quantity is
                            // passed.
                            if (fixedQuantity)
                            {
                                var quantityInFirstShipment = GetQuantityForLineItemOnFirstShipment(item.LineItemId);
                                quantityToDecrease = quantity[i] - quantityInFirstShipment;
                            }
                            else
                            {
                                quantityToDecrease = quantity[i];
                            }
                            AddItemToShipment(j, quantityToDecrease, warehouseCode);
                        }
                    }
                }
            }
            //end vNext

            return addedLineItem;
        }

        /// <summary>
        /// Has a side effect: if the first order form has no shipments yet, an empty shipment is
        /// created so the lookup has one to read, which gives 0 for a line item not on it.
        /// </summary>
        private decimal GetQuantityForLineItemOnFirstShipment(int lineItemId)
        {
            var shipment = Cart.OrderForms[0].Shipments.FirstOrDefault();
            if (shipment == null)
            { 
                shipment = Cart.OrderForms[0].Shipments.AddNew();
            }
            return Shipment.GetLineItemQuantity(shipment, lineItemId);
        }

        /// <summary>
        /// Puts the line item at lineItemIndex of the first order form on the shipment for
        /// warehouseCode, creating that shipment on first use, and saves the cart after each call.
        /// </summary>
        protected void AddItemToShipment(int lineItemIndex, decimal quantity, string warehouseCode)
        {
            var shipment = Cart.OrderForms[0].Shipments.FirstOrDefault(x => x.WarehouseCode == warehouseCode);
            if (shipment == null)
            {
                shipment = Cart.OrderForms[0].Shipments.AddNew();
                shipment.WarehouseCode = warehouseCode;
            }
            shipment.AddLineItemIndex(lineItemIndex, quantity);
            Cart.AcceptChanges();
        }

        /// <summary>
        /// Uses Entry code to fill in line item data
        /// </summary>
        private LineItem CreateLineItem(EntryContentBase entry, decimal quantity, string warehouseCode)
        {
            var newLineItem = new LineItem();

            var market = _currentMarket.GetCurrentMarket().MarketId;

            var price = _priceService.GetDefaultPrice(
                market,
                DateTime.UtcNow,
                new CatalogKey(entry.Code),
                SiteContext.Current.Currency);

            newLineItem.Code = entry.Code;
            newLineItem.Quantity = quantity;
            newLineItem.InventoryStatus = GetInventoryStatus(entry, warehouseCode);
            // Both prices are set to the unit price whatever the quantity; SaveCart recalculates
            // totals before the cart is saved.
            newLineItem.PlacedPrice = price.UnitPrice.Amount;
            newLineItem.ExtendedPrice = price.UnitPrice.Amount;

            return newLineItem;
        }

        /// <summary>
        /// Returns the Enabled or Disabled tracking status as an int. A stock record for this code
        /// and warehouse decides it; if there is none, the entry's own TrackInventory flag decides.
        /// </summary>
        private int GetInventoryStatus(EntryContentBase entry, string warehouseCode)
        {
            var stock = _inventoryService.Get(entry.Code, warehouseCode);
            if (stock != null)
            {
                return !stock.IsTracked ? (int)InventoryTrackingStatus.Disabled : (int)InventoryTrackingStatus.Enabled;
            }
            var stockPlacement = entry as IStockPlacement;
            return !stockPlacement.TrackInventory ? (int)InventoryTrackingStatus.Disabled : (int)InventoryTrackingStatus.Enabled;
        }

        /// <summary>
        /// Shortcut for line item index 0 on order form 0; the Second and Third variants use
        /// indexes 1 and 2.
        /// </summary>
        public CartBuilder AddShipmentForFirstItem(Shipment shipment, int quantity = 0, string warehouse = "default")
        {
            return AddShipment(shipment, 0, quantity, 0, warehouse);
        }

        public CartBuilder AddShipmentForSecondItem(Shipment shipment, int quantity = 0, string warehouse = "default")
        {
            return AddShipment(shipment, 1, quantity, 0, warehouse);
        }

        public CartBuilder AddShipmentForThirdItem(Shipment shipment, int quantity = 0, string warehouse = "default")
        {
            return AddShipment(shipment, 2, quantity, 0, warehouse);
        }

        /// <summary>
        /// Add shipment to shopping cart
        /// </summary>
        public CartBuilder AddShipment(Shipment shipment, int lineItemIndex, int quantity, int i=0, string warehouse = "default")
        {
            bool exists = Cart.OrderForms[i].Shipments.Any(x => x.ShipmentId == shipment.ShipmentId);
            if (shipment.ShipmentId == 0 || !exists)
            {
                Cart.OrderForms[i].Shipments.Add(shipment);
            }

            shipment.WarehouseCode = warehouse;
            shipment.AddLineItemIndex(lineItemIndex, (quantity > 0) ? quantity : Cart.OrderForms[i].LineItems[lineItemIndex].Quantity);
            
            return this;
        }

        /// <summary>
        /// Returns first order address
        /// </summary>
        public OrderAddress GetFirstOrderAddress()
        {
            // Index access: at least one order address must have been added, and two for
            // GetSecondOrderAddress.
            return Cart.OrderAddresses[0];
        }

        /// <summary>
        /// Returns second order address
        /// </summary>
        public OrderAddress GetSecondOrderAddress()
        {
            return Cart.OrderAddresses[1];
        }

        /// <summary>
        /// Add a new order address.
        /// </summary>
        public CartBuilder AddOrderAddress(OrderAddress orderAddress = null)
        {
            // The default address is named "fake address", the same name AddPayment uses by
            // default for BillingAddressId, so the defaults line up.
            orderAddress = orderAddress ?? DefaultObjects.CreateOrderAddress("fake address");
            Cart.OrderAddresses.Add(orderAddress);

            return this;
        }

        /// <summary>
        /// Adds a new order address and sets it as billing address
        /// </summary>
        public CartBuilder AddOrderAddressAndSetAsBillingAddress(OrderAddress orderAddress = null)
        {
            orderAddress = orderAddress ?? DefaultObjects.CreateOrderAddress("fake address");
            Cart.OrderAddresses.Add(orderAddress);
            // The billing address is linked by address name, not by an id, and only on the first
            // order form.
            Cart.OrderForms[0].BillingAddressId = orderAddress.Name;

            return this;
        }

        /// <summary>
        /// Adds a payment to order form
        /// </summary>
        public CartBuilder AddPayment(Payment payment = null, string addressName = "fake address", decimal price = decimal.Zero)
        {
            // With no payment given, builds a generic other-type payment on the "Pay By Phone"
            // method; this needs GenericPaymentMethod to resolve.
            if (payment == null)
            {
                var cartPayment = new OtherPayment();
                cartPayment.BillingAddressId = addressName;
                cartPayment.CustomerName = "Test";
                cartPayment.ImplementationClass = "Mediachase.Commerce.Orders.OtherPayment, Mediachase.Commerce";
                cartPayment.PaymentMethodId = GenericPaymentMethod.PaymentMethodId;
                cartPayment.PaymentMethodName = "Pay By Phone";
                cartPayment.PaymentType = Mediachase.Commerce.Orders.PaymentType.Other;
                // A price of 0 means "not given", and Cart.Total is read as it stands at this
                // call, so whether SaveCart ran before this changes the amount.
                cartPayment.Amount = price == 0
                                         ? Cart.Total
                                         : price;
                payment = cartPayment;
            }

            Cart.OrderForms.First().Payments.Add(payment);

            return this;
        }

        /// <summary>
        /// Saves cart with AcceptChanges()
        /// </summary>
        public CartBuilder SaveCart()
        {
            // Totals are calculated before the cart is saved so the stored cart carries them.
            Cart.CalculateTotals(_orderGroupCalculator, _referenceConverter, _contentLoader, _catalogSystem, _relationRepository, _languageResolver);
            Cart.AcceptChanges();

            return this;
        }

        public CartBuilder RemoveCart()
        {
            // Marks the cart deleted; AcceptChanges then commits the deletion.
            Cart.Delete();
            Cart.AcceptChanges();

            return this;
        }

        public PaymentPlan SaveAsPaymentPlan()
        {
            return Cart.SaveAsPaymentPlan();
        }

        public PurchaseOrder SaveAsPurchaseOrder()
        {
            return Cart.SaveAsPurchaseOrder();
        }

        public IEnumerable<LineItem> LineItems
        {
            // Flattens the line items of all order forms, not just the first.
            get { return Cart.OrderForms.SelectMany(f => f.LineItems); }
        }
    }
}
