using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using System.Collections;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeReturnLineItem : FakeLineItem, IReturnLineItem
    {
        public int? OriginalLineItemId { get; set; }
        public string ReturnReason { get; set; }

        public static FakeReturnLineItem CreateReturnLineItem(int id, string code, decimal price, decimal quantity, decimal lineItemDiscount = 0, decimal orderLevelDiscount = 0, bool isGift = false, Hashtable properties = null, decimal returnQuantity = 0, string displayName = null)
        {
            var result = new FakeReturnLineItem
            {
                Code = code,
                LineItemDiscountAmount = lineItemDiscount,
                OrderLevelDiscountAmount = orderLevelDiscount,
                LineItemId = id,
                PlacedPrice = price,
                Quantity = quantity,
                IsGift = isGift,
                Properties = properties ?? new Hashtable(),
                ReturnQuantity = returnQuantity,
                DisplayName = displayName
            };
            // The same amounts are also passed to SetEntryDiscountValue and SetOrderDiscountValue.
            // A line discount of 5 is then 5 both as LineItemDiscountAmount and as the entry
            // discount value.
            result.SetEntryDiscountValue(result.LineItemDiscountAmount);
            result.SetOrderDiscountValue(result.OrderLevelDiscountAmount);

            return result;
        }
    }
}
