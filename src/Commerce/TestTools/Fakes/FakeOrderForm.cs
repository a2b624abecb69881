/*
 * An IOrderForm for tests that holds shipments and finds its line items through them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeOrderForm : IOrderForm
    {
        public Hashtable Properties { get; set; }

        public ICollection<IShipment> Shipments { get; set; } = new List<IShipment>();

        /// <summary>
        /// Null until SetParentOrderGroup is called.
        /// </summary>
        public IOrderGroup ParentOrderGroup { get; private set; }

        public static FakeOrderForm CreateOrderForm(Hashtable properties)
        {
            return new FakeOrderForm { Properties = properties };
        }

        public IEnumerable<ILineItem> GetAllLineItems()
        {
            // Only FakeShipment instances count, since IShipment exposes no line items; OfType
            // skips other shipment types.
            return Shipments.OfType<FakeShipment>().SelectMany(s => s.LineItems);
        }

        public void SetParentOrderGroup(IOrderGroup orderGroup)
        {
            ParentOrderGroup = orderGroup;
        }
    }
}
