/*
 * Extends the fake order group with a purchase order number, expiry and return forms.
 */
using System;
using System.Collections.Generic;

using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakePurchaseOrder : FakeOrderGroup, IPurchaseOrder
    {
        public string OrderNumber { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public FakePurchaseOrder() : base()
        {
            // Created here so ReturnForms is never null; its private setter means callers add to
            // it rather than replace it.
            ReturnForms = new List<IReturnOrderForm>();
        }

        public ICollection<IReturnOrderForm> ReturnForms { get; private set; }
    }
}
