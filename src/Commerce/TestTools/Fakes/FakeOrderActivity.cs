/*
 * A plain implementation of IOrderActivity for tests: every member is an auto-property with no
 * logic, so each value reads back exactly as it was set.
 */
using EPiServer.Commerce.Order;
using System;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeOrderActivity : IOrderActivity
    {
        /// <summary>
        /// Stays at the default DateTime until set, just as CustomerId stays Guid.Empty.
        /// </summary>
        public DateTime Created { get; set; }
        public Guid CustomerId { get; set; }
        public string Detail { get; set; }
        public int? LineItemId { get; set; }
        public int? OrderNoteId { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public OrderActivityEvent EventType { get; set; }
        public string Channel { get; set; }
        public string EventSource { get; set; }
    }
}
