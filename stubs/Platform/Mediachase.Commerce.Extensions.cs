// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Extensions, written from how src/ uses them.
using System.Linq;
using EPiServer.Commerce;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Commerce.Order;
using EPiServer.Core;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Orders;

namespace Mediachase.Commerce.Extensions
{
    public static class OrderGroupExtensions
    {
        // The total is the placed price of every line item times its quantity.
        public static void CalculateTotals(this OrderGroup orderGroup, IOrderGroupCalculator calculator, ReferenceConverter referenceConverter, IContentLoader contentLoader, ICatalogSystem catalogSystem, IRelationRepository relationRepository, IContentLanguageAccessor languageAccessor)
        {
            orderGroup.Total = orderGroup.OrderForms.SelectMany(f => f.LineItems).Sum(i => i.PlacedPrice * i.Quantity);
        }
    }
}
