/*
 * Writes one file per test name under a temporary folder and prints each path, then starts the
 * in-memory platform, creates a priced, stocked variation and loads it as catalog content. That
 * entry goes through a CartBuilder chain into a purchase order, whose lines and total are printed.
 */
using System;
using System.IO;
using System.Linq;
using EPiServer.Commerce;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.TestTools;
using EPiServer.Commerce.TestTools.Catalog;
using EPiServer.Core;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Orders;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "TestToolsExample"));
            var files = new FileStructureHandler(root);
            foreach (var testName in new[] { "FirstTest", "SecondTest" })
            {
                Console.WriteLine(files.CreateFile(testName, DateTime.Now).FullName);
            }

            // Start sets ServiceLocator.Current, so it must run before every GetInstance call
            // below.
            InitializationEngine.Start();
            CatalogTestHelper.Initialize();
            var variation = new EntryBuilder().CreateVariation("EXAMPLE-SHIRT", "Shirt").AddPrice(25, Currency.USD).AddInventory(10);
            // The variation's entry id becomes a catalog-entry content link at version 0, which
            // the content loader then looks up as entry content.
            var link = ServiceLocator.Current.GetInstance<ReferenceConverter>().GetContentLink(variation.EntryId, CatalogContentType.CatalogEntry, 0);
            var shirt = ServiceLocator.Current.GetInstance<IContentLoader>().Get<EntryContentBase>(link);

            var cart = new CartBuilder()
                .AddEntry(shirt, 2, warehouseCode: "default")
                .AddOrderAddressAndSetAsBillingAddress()
                .AddShipmentForFirstItem(new Shipment())
                .SaveCart()
                .AddPayment();
            var order = cart.SaveAsPurchaseOrder();
            foreach (var item in order.OrderForms.SelectMany(f => f.LineItems))
            {
                Console.WriteLine($"{item.Code}: {item.Quantity} x {item.PlacedPrice}");
            }
            Console.WriteLine($"Total: {order.Total} {order.BillingCurrency.CurrencyCode}");
        }
    }
}
