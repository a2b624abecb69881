/*
 * Drives each commerce fake through the behavior other tests rely on: carts built by FakeHelper,
 * the order group factory, the form and shipment builders, return line items, an in-memory blob
 * store, a cache with dependency eviction, a fixed-rate shipping gateway, promotion fakes, a
 * reward applicator, a price matrix and an application context. FakeBlobProvider keeps its blobs
 * in one store that every instance sees, so its test clears that store before and after use. Most
 * tests read results straight back from the fake, so the assertions double as a statement of what
 * each fake returns.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using EPiServer.Commerce.Marketing;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.TestTools.Fakes;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Cache;
using Mediachase.Commerce.Orders;
using Mediachase.MetaDataPlus;
using Xunit;

namespace EPiServer.TestTools.Tests
{
    public class FakeTests
    {
        [Fact]
        public void FakeHelper_CreatesCartWithOneEmptyShipment()
        {
            var id = Guid.NewGuid();
            // Passes id 7, a name, a customer and a market; the assertions expect OrderLink to
            // echo the same id, name and customer with FakeCart as the order type, and one form
            // holding one shipment with no line items.
            var cart = FakeHelper.CreateCart(7, "cart", id, "SE");
            Assert.Equal(("cart", id, "SE"), (cart.Name, cart.CustomerId, cart.MarketId.Value));
            Assert.Equal((7, "cart", id, typeof(FakeCart)), (cart.OrderLink.OrderGroupId, cart.OrderLink.Name, cart.OrderLink.CustomerId, cart.OrderLink.OrderType));
            var form = Assert.IsType<FakeOrderForm>(Assert.Single(cart.Forms));
            Assert.Empty(Assert.IsType<FakeShipment>(Assert.Single(form.Shipments)).LineItems);

            // The parameterless overload still fills OrderLink, using FakeCart's default Name and
            // the cart's own CustomerId.
            cart = FakeHelper.CreateCart();
            Assert.Equal((new FakeCart().Name, cart.CustomerId), (cart.OrderLink.Name, cart.OrderLink.CustomerId));
        }

        [Fact]
        public void FakeOrderGroupFactory_ParentsOnlyFakeGroups()
        {
            var factory = new FakeOrderGroupFactory();
            var cart = new FakeCart();
            // Null is included to check that the factory passes the given group through as the
            // parent even when it is null.
            foreach (var group in new[] { cart, null })
            {
                Assert.Same(group, ((FakeOrderForm)factory.CreateOrderForm(group)).ParentOrderGroup);
                Assert.Same(group, ((FakeShipment)factory.CreateShipment(group)).ParentOrderGroup);
            }

            Assert.Equal("code", factory.CreateLineItem("code", cart).Code);
        }

        [Fact]
        public void Builders_AppendInOrderAndChain()
        {
            var shipments = new IShipment[] { new FakeShipment(), new FakeShipment(), new FakeShipment() };
            // Assert.Equal compares sequences in order, so one AddShipment followed by
            // AddShipments of the rest must give all three shipments in their original order; the
            // return form builder is held to the same rule.
            Assert.Equal(shipments, new FakeOrderFormBuilder().AddShipment(shipments[0]).AddShipments(shipments.Skip(1)).OrderForm.Shipments);
            Assert.Equal(shipments, new FakeReturnOrderFormBuilder().AddShipment(shipments[0]).AddShipments(shipments.Skip(1)).OrderForm.Shipments);

            var builder = new FakeShipmentBuilder();
            var method = Guid.NewGuid();
            var address = new FakeOrderAddress();
            var items = new ILineItem[] { new FakeLineItem(), new FakeLineItem() };
            // Every setter returns the builder, which is what lets these four calls chain.
            builder.SetShippingMethod(method).SetShippingAddress(address).AddItem(items[0]).AddItems(items.Skip(1));
            Assert.Equal((method, address), (builder.Shipment.ShippingMethodId, builder.Shipment.ShippingAddress));
            Assert.Equal(items, builder.Shipment.LineItems);
            // Calling SetShippingAddress with no argument swaps in a new address object rather
            // than keeping the one set above.
            Assert.NotSame(address, builder.SetShippingAddress().Shipment.ShippingAddress);
        }

        [Fact]
        public void FakeReturnLineItem_SetsTheDiscountValues()
        {
            // The last two arguments, 5 and 1, come back as EntryDiscountValue and
            // OrderDiscountValue.
            var item = FakeReturnLineItem.CreateReturnLineItem(3, "code", 10, 2, 5, 1);
            Assert.Equal((5m, 1m), (item.EntryDiscountValue, item.OrderDiscountValue));
            // The four-argument overload leaves Properties empty.
            Assert.Empty(FakeReturnLineItem.CreateReturnLineItem(1, "code", 1, 1).Properties);
        }

        [Fact]
        public void FakeBlobProvider_KeepsBlobsInOneStore()
        {
            FakeBlobProvider.Clear();
            var provider = new FakeBlobProvider();
            // Reads through a fresh provider, so each successful read shows the blob lives in the
            // shared store rather than in the provider that wrote it.
            Func<Uri, byte[]> read = id => ((MemoryStream)new FakeBlobProvider().GetBlob(id).OpenRead()).ToArray();
            Action<Uri> missing = id => Assert.Throws<FileNotFoundException>(() => read(id));
            var first = provider.CreateBlob(new Uri("blob://x/c1"), ".txt");
            // A created blob's ID is the container URI plus one generated segment and the given
            // extension.
            Assert.Matches("^blob://x/c1/[^/]+\\.txt$", first.ID.ToString());
            // Creating a blob stores nothing; it cannot be read until it is written.
            missing(first.ID);

            first.Write(new MemoryStream(new byte[] { 1 }));
            var second = provider.GetBlob(new Uri("blob://x/c1/b"));
            // Bytes written through OpenWrite are read back after Close.
            var stream = second.OpenWrite();
            stream.WriteByte(2);
            stream.Close();
            var other = provider.GetBlob(new Uri("blob://x/c2/c"));
            other.Write(new MemoryStream(new byte[] { 3 }));
            Assert.Equal(new byte[] { 2 }, read(second.ID));
            // Deleting one blob ID must leave the other blob in the same container readable.
            provider.Delete(second.ID);
            missing(second.ID);
            Assert.Equal(new byte[] { 1 }, read(first.ID));
            // Deleting the container URI removes the blobs under it, while the blob in the c2
            // container is untouched.
            provider.Delete(new Uri("blob://x/c1"));
            missing(first.ID);
            Assert.Equal(new byte[] { 3 }, read(other.ID));
            FakeBlobProvider.Clear();
            missing(other.ID);

            // The [appDataPath] token resolves to App_Data under the application base directory,
            // which becomes KeyPrefix.
            provider.Initialize("p", new NameValueCollection { { "path", "[appDataPath]/x" } });
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "App_Data", "x"), provider.KeyPrefix);
            // An empty path is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => provider.Initialize("p", new NameValueCollection { { "path", "" } }));
        }

        [Fact]
        public void FakeCache_EvictsDependents()
        {
            var cache = new FakeSynchronizedObjectInstanceCache();
            // The orphan entry depends on a key that is not cached, so it is never stored and is
            // absent from the sorted keys below.
            cache.Insert("orphan", 1, new CacheEvictionPolicy(new[] { "absent" }));
            // A master-key dependency puts the master key itself into Items, which is why it
            // appears among the keys.
            cache.Insert("parent", 1, new CacheEvictionPolicy(null, new[] { "master" }));
            cache.Insert("child", 2, new CacheEvictionPolicy(new[] { "parent" }));
            Assert.Equal(new[] { "child", "master", "parent" }, cache.Items.Keys.OrderBy(k => k));
            // Removing master evicts parent and, through parent's dependency, child as well,
            // leaving the cache empty.
            cache.RemoveLocal("master");
            Assert.Empty(cache.Items);
        }

        [Fact]
        public void FakeShippingGateway_Rates100Usd()
        {
            var gateway = new FakeShippingGateway();
            var method = Guid.NewGuid();
            string message = null;
            // A fake and a real Shipment must get the same rate, so the result does not depend on
            // the shipment type.
            foreach (var rate in new[] { gateway.GetRate(null, method, new FakeShipment(), ref message), gateway.GetRate(null, method, new Shipment(), ref message) })
            {
                Assert.Equal((method, "FakeShippingGateway", 100m, "USD"), (rate.Id, rate.Name, rate.Money.Amount, rate.Money.Currency.CurrencyCode));
            }
        }

        [Fact]
        public void PromotionFakes_GiveCodesAndNoGifts()
        {
            var items = new ILineItem[] { new FakeLineItem { Code = "a" }, new FakeLineItem { Code = "b" } };
            // Codes come back in line item order, even with null and false for the other
            // arguments.
            Assert.Equal(new[] { "a", "b" }, new FakeTargetEvaluator().GetApplicableCodes(items, null, false));
            // Even with null arguments the gift factory returns a result whose PriceEntries is
            // empty.
            Assert.Empty(new FakeGiftItemFactory().CreateGiftItems(null, null).PriceEntries);
        }

        [Fact]
        public void FakeRewardApplicator_FlagsEachPath()
        {
            var applicator = new FakeRewardApplicator();
            var entries = new AffectedEntries(new[] { new PriceEntry { Price = 10 }, new PriceEntry { Price = 30 } });
            var steps = new[] { (RewardType.Money, 50m), (RewardType.Percentage, 25m), (RewardType.FreeItem, 0m), (RewardType.GiftItem, 0m) };
            for (var i = 0; i < steps.Length; i++)
            {
                // Flags are not reset between calls, so after step i every flag up to i is set:
                // after the Percentage step at i = 1 the expected flags are true, true, false,
                // false.
                applicator.ApplyReward(entries, steps[i].Item1, steps[i].Item2, null);
                var flags = new[] { applicator.ApplyRewardUsingAmountCalled, applicator.ApplyRewardUsingPercentageCalled, applicator.ApplyRewardUsingFreeItemsCalled, applicator.AddGiftCalled };
                Assert.Equal(Enumerable.Range(0, 4).Select(f => f <= i), flags);
            }
        }

        [Fact]
        public void PriceMatrixForTest_ReachesOperations()
        {
            // Placed price 10 times quantity 2 gives 20, the undiscounted price the matrix starts
            // from.
            var item = new FakeLineItem { PlacedPrice = 10, Quantity = 2 };
            var form = new FakeOrderFormBuilder().AddShipment(new FakeShipmentBuilder().AddItem(item).Shipment).OrderForm;
            var matrix = new OrderFormPriceMatrixForTest(form);
            // Committing a price of 15 for the item makes 15 its discounted price.
            matrix.CallCommitPrices(new AffectedEntries(new[] { new PriceEntry { ParentItem = item, Price = 15 } }));
            Assert.Equal(15m, matrix.GetDiscountedPrice(item));
            var discount = 0m;
            // The callback receives the discount 20 − 15 = 5.
            matrix.CallUpdateDiscount((lineItem, value) => discount = value);
            Assert.Equal(5m, discount);
            // Resetting drops the committed price, so the discounted price returns to 20.
            matrix.CallResetPrices();
            Assert.Equal(20m, matrix.GetDiscountedPrice(item));
        }

        [Fact]
        public void FakeApplicationContext_OverridesUntilNull()
        {
            var options = new MetaDataOptions();
            var context = new FakeApplicationContext(new ContentTypeModelRepository(), options, null);
            // Explicit values override the context, and DisableVersionSync is also written through
            // to the MetaDataOptions passed in.
            context.SetContentModelTypes(false);
            context.SetDisableVersionSync(true);
            Assert.Equal((false, true, true), (context.HasContentModelTypes, context.DisableVersionSync, options.DisableVersionSync));

            // Passing null removes each override, bringing back true for HasContentModelTypes and
            // false for DisableVersionSync, in the options as well.
            context.SetContentModelTypes(null);
            context.SetDisableVersionSync(null);
            Assert.Equal((true, false, false), (context.HasContentModelTypes, context.DisableVersionSync, options.DisableVersionSync));
        }
    }
}
