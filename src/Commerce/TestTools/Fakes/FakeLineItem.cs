/*
 * An ILineItem for tests in which every member is a plain auto-property with no validation, so
 * code, price, quantity and discount values are set directly.
 */
using System.Collections;
using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeLineItem : ILineItem
    {
        public int LineItemId { get; set; }

        public string Code { get; set; }

        public string DisplayName { get; set; }

        public decimal PlacedPrice { get; set; }

        public decimal Quantity { get; set; }

        public decimal ReturnQuantity { get; set; }

        public bool IsGift { get; set; }

        public decimal LineItemDiscountAmount { get; set; }

        public decimal OrderLevelDiscountAmount { get; set; }

        public decimal EntryDiscountValue { get; set; }

        public decimal OrderDiscountValue { get; set; }

        /// <summary>
        /// Properties stays null until a test assigns it.
        /// </summary>
        public Hashtable Properties { get; set; }
    }
}
