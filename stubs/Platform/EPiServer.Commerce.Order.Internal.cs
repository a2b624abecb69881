// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Order.Internal, written from how src/ uses them.
namespace EPiServer.Commerce.Order.Internal
{
    public static class LineItemExtensions
    {
        public static void SetEntryDiscountValue(this ILineItem lineItem, decimal value)
        {
            lineItem.EntryDiscountValue = value;
        }

        public static void SetOrderDiscountValue(this ILineItem lineItem, decimal value)
        {
            lineItem.OrderDiscountValue = value;
        }
    }
}
