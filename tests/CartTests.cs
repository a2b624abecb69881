/*
 * Drives CartBuilder, DefaultObjects and the fake order types against catalog content made with
 * EntryBuilder. The tests check line item merging, shipments, addresses, payments, saving and
 * conversion to orders, plus the default shipping, warehouse and campaign objects. The constructor
 * restarts the initialization engine and reinitializes the test catalog. xUnit builds a new
 * instance for each test, so every test starts from that setup. Entry turns a builder's entry ID
 * into a version 0 content link and loads the content, which is what CartBuilder.AddEntry takes.
 */
using System;
using System.Linq;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Marketing;
using EPiServer.Commerce.TestTools.Catalog;
using EPiServer.Commerce.TestTools.ContentData;
using EPiServer.Commerce.TestTools.Fakes;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.Core;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Core.Features;
using Mediachase.Commerce.Inventory;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Managers;
using Mediachase.Commerce.Security;
using Xunit;

namespace EPiServer.TestTools.Tests
{
    public class CartTests
    {
        public CartTests()
        {
            InitializationEngine.Start();
            CatalogTestHelper.Initialize();
        }

        private static EntryContentBase Entry(EntryBuilder builder)
        {
            var link = ServiceLocator.Current.GetInstance<EPiServer.Commerce.ReferenceConverter>().GetContentLink(builder.EntryId, CatalogContentType.CatalogEntry, 0);
            return ServiceLocator.Current.GetInstance<IContentLoader>().Get<EntryContentBase>(link);
        }

        [Fact]
        public void CartBuilder_AddsPricedEntriesToTheUsersCart()
        {
            // The parameterless CartBuilder takes its customer from the current principal's
            // contact ID, so a user scope must be open, and the ID is checked not to be empty.
            using (var user = UserScope.Unique())
            {
                var variation = Entry(new EntryBuilder().CreateVariation("CV").AddPrice(10, Currency.USD).AddInventory(4));
                var product = Entry(new EntryBuilder().CreateProduct("CP", "product").AddPrice(7, Currency.USD));
                var builder = new CartBuilder();
                Assert.Equal((Cart.DefaultName, EPiServer.Security.PrincipalInfo.CurrentPrincipal.GetContactId(), MarketId.Default), (builder.Cart.Name, builder.Cart.CustomerId, builder.Cart.MarketId));
                Assert.NotEqual(Guid.Empty, builder.Cart.CustomerId);
                Assert.Equal(Cart.DefaultName, builder.Cart.OrderForms.Single().Name);
                // A gift line for the same code is added by hand to show that AddEntry merges only
                // into non-gift lines and leaves the gift at quantity 1.
                builder.Cart.OrderForms[0].LineItems.Add(new LineItem { Code = "CV", IsGift = true, Quantity = 1 });

                // The two AddEntry calls for CV merge into one line: 2 plus the default 1 gives
                // quantity 3 at the 10 USD price. CV has inventory, so its status is Enabled,
                // while CP, built without inventory, is Disabled.
                builder.AddEntry(variation, 2, warehouseCode: "default").AddEntry(variation).AddEntry(product);
                var items = builder.LineItems.Where(i => !i.IsGift).ToList();
                Assert.Equal(("CV", 3m, 10m, (int)InventoryTrackingStatus.Enabled), (items[0].Code, items[0].Quantity, items[0].PlacedPrice, items[0].InventoryStatus));
                Assert.Equal(("CP", 7m, (int)InventoryTrackingStatus.Disabled), (items[1].Code, items[1].PlacedPrice, items[1].InventoryStatus));
                Assert.Equal(1, builder.LineItems.Single(i => i.IsGift).Quantity);
                // With fixedQuantity the quantity is set to 5 instead of added. The existing line
                // object is updated, which is why the earlier items list sees the change.
                builder.AddEntry(variation, 5, fixedQuantity: true);
                Assert.Equal(5, items[0].Quantity);
                // Without the VNext workflow, adding entries creates no shipment.
                Assert.Empty(builder.Cart.OrderForms[0].Shipments);
            }
        }

        [Fact]
        public void CartBuilder_WithVNextWorkflowAddsQuantitiesToTheWarehouseShipment()
        {
            ((FeatureSwitch)ServiceLocator.Current.GetInstance<IFeatureSwitch>()).VNextWorkflowEnabled = true;
            // Once VNextWorkflowEnabled is switched on through the concrete FeatureSwitch,
            // AddEntry puts the quantity into a shipment for the given warehouse code.
            var entry = Entry(new EntryBuilder().CreateVariation("VN").AddPrice(1, Currency.USD));
            var builder = new CartBuilder(Guid.NewGuid()).AddEntry(entry, 2, warehouseCode: "WH");
            var item = builder.LineItems.Single();
            var shipment = builder.Cart.OrderForms[0].Shipments.Single();
            Assert.Equal(("WH", 2m), (shipment.WarehouseCode, Shipment.GetLineItemQuantity(shipment, item.LineItemId)));

            // The third argument is fixedQuantity, so the shipment quantity becomes 5 rather than
            // 2 + 5 = 7.
            builder.AddEntry(entry, 5, true, "WH");
            Assert.Equal(5, Shipment.GetLineItemQuantity(shipment, item.LineItemId));
        }

        [Fact]
        public void CartBuilder_AddsShipmentsAddressesAndPayments()
        {
            var entry = Entry(new EntryBuilder().CreateVariation("SV").AddPrice(10, Currency.USD));
            var other = Entry(new EntryBuilder().CreateVariation("SW").AddPrice(3, Currency.USD));
            var builder = new CartBuilder(Guid.NewGuid()).AddEntry(entry, 2).AddEntry(other).AddEntry(Entry(new EntryBuilder().CreateVariation("SX").AddPrice(1, Currency.USD)));
            var first = new Shipment();
            var second = new Shipment();
            // The second and third items share one shipment object, so the form holds only two
            // shipments. The first shipment carries the whole quantity 2 of the first line and the
            // default warehouse.
            builder.AddShipmentForFirstItem(first).AddShipmentForSecondItem(second, 1, "north").AddShipmentForThirdItem(second);
            Assert.Equal(new[] { first, second }, builder.Cart.OrderForms[0].Shipments);
            Assert.Equal(("default", 2m), (first.WarehouseCode, Shipment.GetLineItemQuantity(first, builder.LineItems.First().LineItemId)));
            Assert.Equal(1m, Shipment.GetLineItemQuantity(second, builder.LineItems.Last().LineItemId));

            var billing = DefaultObjects.CreateOrderAddress("billing");
            // AddOrderAddress adds a default address named fake address. The second call also
            // stores the billing address's name as the form's BillingAddressId.
            builder.AddOrderAddress().AddOrderAddressAndSetAsBillingAddress(billing);
            Assert.Equal(("fake address", billing), (builder.GetFirstOrderAddress().Name, builder.GetSecondOrderAddress()));
            Assert.Equal("billing", builder.Cart.OrderForms[0].BillingAddressId);

            // The default payment equals the cart total, 2 × 10 + 3 + 1 = 24, as a Pay By Phone
            // OtherPayment billed to the first address. The price argument and a supplied Payment
            // keep their own amounts, 5 and 1.
            builder.SaveCart().AddPayment().AddPayment(price: 5).AddPayment(new Payment { Amount = 1 });
            var payments = builder.Cart.OrderForms[0].Payments;
            var payByPhone = Assert.IsType<OtherPayment>(payments[0]);
            Assert.Equal((24m, "Pay By Phone", PaymentType.Other, "fake address"), (payByPhone.Amount, payByPhone.PaymentMethodName, payByPhone.PaymentType, payByPhone.BillingAddressId));
            Assert.Equal(PaymentManager.GetPaymentMethods("en").PaymentMethod.Single().PaymentMethodId, payByPhone.PaymentMethodId);
            // After initialization restarts, a fresh cart's default payment still resolves to the
            // single payment method for en.
            InitializationEngine.Start();
            Assert.Equal(PaymentManager.GetPaymentMethods("en").PaymentMethod.Single().PaymentMethodId, new CartBuilder(Guid.NewGuid()).AddPayment().Cart.OrderForms[0].Payments[0].PaymentMethodId);
            Assert.Equal(new[] { 24m, 5m, 1m }, payments.Select(p => p.Amount));
        }

        [Fact]
        public void CartBuilder_SavesRemovesAndConvertsTheCart()
        {
            var customer = Guid.NewGuid();
            var entry = Entry(new EntryBuilder().CreateVariation("SAVE").AddPrice(4, Currency.USD));
            // 3 × 4 USD gives a total of 12 once the cart is saved. A second builder with the same
            // customer and cart name returns the very same cart object.
            var builder = new CartBuilder(customer, "saved").AddEntry(entry, 3).SaveCart();
            Assert.Equal(12, builder.Cart.Total);
            Assert.Same(builder.Cart, new CartBuilder(customer, "saved").Cart);

            // Both the purchase order and the payment plan carry the cart's total of 12 and its
            // order forms.
            var order = builder.SaveAsPurchaseOrder();
            var plan = builder.SaveAsPaymentPlan();
            Assert.Equal((12m, builder.Cart.OrderForms), (order.Total, order.OrderForms));
            Assert.Equal((12m, builder.Cart.OrderForms), (plan.Total, plan.OrderForms));

            // After RemoveCart, a new builder with the same customer and name gets a cart with no
            // line items.
            builder.RemoveCart();
            Assert.Empty(new CartBuilder(customer, "saved").LineItems);
        }

        [Fact]
        public void DefaultObjects_CreateOrderPartsWarehousesAndCampaigns()
        {
            // The created address records the current contact ID as its modifier, so an
            // authenticated user scope is open here.
            using (UserScope.Authenticated())
            {
                // The region argument fills both RegionCode and RegionName, and FirstName defaults
                // to foo.
                var address = DefaultObjects.CreateOrderAddress("a", "Lund", "22100", "Skåne", "SWE");
                Assert.Equal(("Lund", "22100", "Skåne", "Skåne", "SWE", "foo"), (address.City, address.PostalCode, address.RegionCode, address.RegionName, address.CountryCode, address.FirstName));
                Assert.Equal(EPiServer.Security.PrincipalInfo.CurrentPrincipal.GetContactId().ToString(), address.ModifierId);

                var cart = new FakeCart();
                var factory = new FakeOrderGroupFactory();
                // The interface variant builds the address through the fake factory for the fake
                // cart, with FirstName defaulting to fake.
                var orderAddress = DefaultObjects.CreateIOrderAddress(cart, factory, city: "Malmö");
                Assert.Equal(("Malmö", "fake"), (orderAddress.City, orderAddress.FirstName));

                // The shipping methods are saved first so CreateShippingMethod can find
                // ShippingMethod 1 by name, with base price 48. When the US market is passed it
                // finds none and returns null.
                ShippingManager.SaveShipping(DefaultObjects.CreateShippingMethods());
                var method = DefaultObjects.CreateShippingMethod("ShippingMethod 1");
                Assert.Equal(48m, method.BasePrice);
                Assert.Null(DefaultObjects.CreateShippingMethod("ShippingMethod 1", CatalogTestHelper.UsMarket));
                var shipment = DefaultObjects.CreateShipmentWithShippingMethod(address, method);
                Assert.Equal(("a", method.ShippingMethodId, "ShippingMethod 1", address.ModifierId), (shipment.ShippingAddressId, shipment.ShippingMethodId, shipment.ShippingMethodName, shipment.CreatorId));
                var iShipment = (FakeShipment)DefaultObjects.CreateIShipment(cart, orderAddress, factory, method);
                Assert.Equal((orderAddress, method.ShippingMethodId, cart), (iShipment.ShippingAddress, iShipment.ShippingMethodId, iShipment.ParentOrderGroup));
                // When no shipping method is given, the shipment's ShippingMethodId stays
                // Guid.Empty.
                Assert.Equal(Guid.Empty, ((FakeShipment)DefaultObjects.CreateIShipment(cart, orderAddress, factory)).ShippingMethodId);
            }

            // The callback runs on the new warehouse, here turning IsActive off.
            Assert.False(((Warehouse)DefaultObjects.CreateWarehouse("W2", w => w.IsActive = false)).IsActive);

            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // The callback only sets the name. The new campaign is active, sits under the given
            // parent and targets the DEFAULT, US and EU markets.
            var campaignLink = DefaultObjects.CreateCampaign<SalesCampaign>(SalesCampaignFolder.CampaignRoot, c => c.Name = "Sale");
            var campaign = repository.Get<SalesCampaign>(campaignLink);
            Assert.Equal(("Sale", true, SalesCampaignFolder.CampaignRoot), (campaign.Name, campaign.IsActive, campaign.ParentLink));
            Assert.Equal(new[] { "DEFAULT", "US", "EU" }, campaign.TargetMarkets);
            // A promotion built with an empty callback gets the name My promotion, is active, and
            // has a schedule whose end falls after its start.
            var promotion = repository.Get<TestEntryPromotion>(DefaultObjects.CreatePromotion<TestEntryPromotion>(campaignLink, p => { }));
            Assert.Equal(("My promotion", true, campaignLink), (promotion.Name, promotion.IsActive, promotion.ParentLink));
            Assert.True(promotion.Schedule.ValidUntil > promotion.Schedule.ValidFrom);
        }
    }
}
