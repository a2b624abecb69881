/*
 * Builds a FakeShipment fluently. The constructor starts with a new shipment that has a default
 * address, and each method changes that held shipment and returns the builder so calls can be
 * chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeShipmentBuilder
    {
        public FakeShipment Shipment { get; private set; }

        public FakeShipmentBuilder()
        {
            Shipment = FakeShipment.CreateShipment();
            Shipment.ShippingAddress = FakeOrderAddress.CreateOrderAddress();
        }

        public FakeShipmentBuilder SetShippingMethod(Guid shippingMethodId)
        {
            Shipment.ShippingMethodId = shippingMethodId;
            return this;
        }

        /// <summary>
        /// Passing null, or nothing, puts a fresh default address in place instead of clearing it.
        /// </summary>
        public FakeShipmentBuilder SetShippingAddress(IOrderAddress shippingAddress = null)
        {
            Shipment.ShippingAddress = shippingAddress ?? FakeOrderAddress.CreateOrderAddress();
            return this;
        }

        public FakeShipmentBuilder AddItems(IEnumerable<ILineItem> items)
        {
            // Replaces LineItems with a new list of the old items followed by the new ones, so
            // items stay in the order they were added.
            Shipment.LineItems = Shipment.LineItems.Concat(items).ToList();
            return this;
        }

        public FakeShipmentBuilder AddItem(ILineItem item)
        {
            Shipment.LineItems = Shipment.LineItems.Concat(new[] { item }).ToList();
            return this;
        }
    }
}
