/*
 * Builds a fake order form: the constructor creates it once, and each add method appends shipments
 * to that same form and returns the builder for chaining.
 */
using System.Collections.Generic;

using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeOrderFormBuilder
    {
        public FakeOrderForm OrderForm { get; private set; }

        public FakeOrderFormBuilder()
        {
            OrderForm = FakeOrderForm.CreateOrderForm(null);
        }

        public FakeOrderFormBuilder AddShipment(IShipment shipment)
        {
            OrderForm.Shipments.Add(shipment);

            return this;
        }

        public FakeOrderFormBuilder AddShipments(IEnumerable<IShipment> shipments)
        {
            // Enumerating a null sequence throws here; shipments are added in the order the
            // sequence yields them.
            foreach (IShipment shipment in shipments)
            {
                OrderForm.Shipments.Add(shipment);
            }

            return this;
        }
    }
}
