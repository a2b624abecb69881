/*
 * Builds a FakeCart ready for tests, with one order form that holds one empty FakeShipment.
 */
using EPiServer.Commerce.Order;
using Mediachase.Commerce;
using System;
using System.Collections.Generic;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public static class FakeHelper
    {
        public static FakeCart CreateCart(int? id = null, string cartName = null, Guid? customerId = null, string marketId = "Default")
        {
            var result = new FakeCart();
            // Null arguments keep the cart's own defaults for name, customer id and, below, order
            // group id.
            result.Name = cartName ?? result.Name;
            result.CustomerId = customerId ?? result.CustomerId;
            result.MarketId = (MarketId)marketId;
            // The order reference is rebuilt from the final values so it agrees with Name and
            // CustomerId, and the existing order type is kept.
            result.OrderLink = new OrderReference(id ?? result.OrderLink.OrderGroupId, result.Name, result.CustomerId, result.OrderLink.OrderType);

            var orderForm = new FakeOrderForm()
            {
                Shipments = new List<IShipment>()
                {
                    new FakeShipment()
                }
            };
            result.Forms.Add(orderForm);

            return result;
        }
    }
}
