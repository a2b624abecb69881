/*
 * An IOrderGroup for tests that starts with a fresh customer id and an empty list of forms.
 */
using System;
using System.Collections.Generic;
using EPiServer.Commerce.Order;
using Mediachase.Commerce;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeOrderGroup : IOrderGroup
    {
        public FakeOrderGroup()
        {
            Name = "Default";
            CustomerId = Guid.NewGuid();
            // Built once from id 0, Name and CustomerId; later changes to Name or CustomerId don't
            // update it.
            OrderLink = new OrderReference(0, Name, CustomerId, GetType());
        }

        public string Name { get; set; }

        public Guid CustomerId { get; set; }

        public MarketId MarketId { get; set; }

        public OrderReference OrderLink { get; set; }

        public ICollection<IOrderForm> Forms { get; } = new List<IOrderForm>();
    }
}
