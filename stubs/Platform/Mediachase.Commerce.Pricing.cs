// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Pricing, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using Mediachase.Commerce.Catalog;

namespace Mediachase.Commerce.Pricing
{
    public class CustomerPricing
    {
        /// <summary>
        /// The platform's CustomerPricing carries a price type and a price code; this stub has
        /// neither, so GetDefaultPrice can tell prices for all customers from other prices only by
        /// reference to this one instance.
        /// </summary>
        public static readonly CustomerPricing AllCustomers = new CustomerPricing();
    }

    public class PriceValue
    {
        public CatalogKey CatalogKey { get; set; }
        public MarketId MarketId { get; set; }
        public CustomerPricing CustomerPricing { get; set; }
        public decimal MinQuantity { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidUntil { get; set; }
        public Money UnitPrice { get; set; }
    }

    public class PriceDetailValue : PriceValue
    {
    }

    public interface IPriceService
    {
        PriceValue GetDefaultPrice(MarketId market, DateTime validOn, CatalogKey catalogKey, Currency currency);
    }

    public interface IPriceDetailService
    {
        PriceDetailValue Save(PriceDetailValue price);
    }

    // The platform's prices in memory: the default price is the lowest one for all customers that is valid at the time asked.
    public class InMemoryPriceService : IPriceService, IPriceDetailService
    {
        private readonly List<PriceDetailValue> _prices = new List<PriceDetailValue>();

        public PriceValue GetDefaultPrice(MarketId market, DateTime validOn, CatalogKey catalogKey, Currency currency)
        {
            return _prices
                .Where(p => p.CatalogKey.CatalogEntryCode == catalogKey.CatalogEntryCode && p.MarketId.Equals(market) && p.UnitPrice.Currency.Equals(currency))
                .Where(p => p.CustomerPricing == CustomerPricing.AllCustomers && p.ValidFrom.ToUniversalTime() <= validOn && (p.ValidUntil == null || p.ValidUntil.Value.ToUniversalTime() >= validOn))
                .OrderBy(p => p.UnitPrice.Amount)
                .FirstOrDefault();
        }

        public PriceDetailValue Save(PriceDetailValue price)
        {
            _prices.Add(price);
            return price;
        }
    }
}
