/*
 * Mirrors the order form builder for return forms: one return form is created up front, shipments
 * are appended to it, and every add method returns the builder so calls chain.
 */
using System.Collections;
using System.Collections.Generic;

using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeReturnOrderFormBuilder
    {
        public FakeReturnOrderForm OrderForm { get; private set; }

        public FakeReturnOrderFormBuilder()
        {
            // A fresh, empty Hashtable is passed for each builder instance.
            OrderForm = FakeReturnOrderForm.CreateReturnOrderForm(new Hashtable());
        }

        public FakeReturnOrderFormBuilder AddShipment(IShipment shipment)
        {
            OrderForm.Shipments.Add(shipment);

            return this;
        }

        public FakeReturnOrderFormBuilder AddShipments(IEnumerable<IShipment> shipments)
        {
            foreach (IShipment shipment in shipments)
            {
                OrderForm.Shipments.Add(shipment);
            }

            return this;
        }
    }
}
