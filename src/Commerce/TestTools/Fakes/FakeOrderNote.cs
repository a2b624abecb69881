/*
 * A plain property bag implementing IOrderNote; every value is settable and starts at its default,
 * such as null ids and an empty Guid.
 */
using System;

using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeOrderNote : IOrderNote
    {
        public DateTime Created { get; set; }

        public Guid CustomerId { get; set; }

        public string Detail { get; set; }

        public int? LineItemId { get; set; }

        public int? OrderNoteId { get; set; }

        public string Title { get; set; }

        public string Type { get; set; }
    }
}
