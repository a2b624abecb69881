/*
 * An IShipment for tests holding an address, a method id and line items, which
 * FakeOrderForm.GetAllLineItems gathers.
 */
using System;
using System.Collections.Generic;
using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeShipment : IShipment
    {
        public IOrderAddress ShippingAddress { get; set; }

        public Guid ShippingMethodId { get; set; }

        public ICollection<ILineItem> LineItems { get; set; } = new List<ILineItem>();

        /// <summary>
        /// Null until SetParentOrderGroup is called.
        /// </summary>
        public IOrderGroup ParentOrderGroup { get; private set; }

        public static FakeShipment CreateShipment()
        {
            return new FakeShipment();
        }

        public void SetParentOrderGroup(IOrderGroup orderGroup)
        {
            ParentOrderGroup = orderGroup;
        }
    }
}
