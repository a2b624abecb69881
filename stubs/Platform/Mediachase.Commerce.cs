// A plain stand-in of the platform's types in the namespace Mediachase.Commerce, written from how src/ uses them.
namespace Mediachase.Commerce
{
    public readonly struct MarketId
    {
        public static readonly MarketId Default = new MarketId("DEFAULT");

        public MarketId(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static explicit operator MarketId(string value)
        {
            return new MarketId(value);
        }
    }

    public readonly struct Currency
    {
        public static readonly Currency USD = new Currency("USD");
        public static readonly Currency EUR = new Currency("EUR");

        public Currency(string currencyCode)
        {
            CurrencyCode = currencyCode;
        }

        public string CurrencyCode { get; }

    }

    /// <summary>
    /// This stub's Money only holds an amount and a currency, while the platform's also has
    /// arithmetic operators and rounding.
    /// </summary>
    public readonly struct Money
    {
        public Money(decimal amount, Currency currency)
        {
            Amount = amount;
            Currency = currency;
        }

        public decimal Amount { get; }
        public Currency Currency { get; }
    }

    public interface IMarket
    {
        MarketId MarketId { get; }
        Currency DefaultCurrency { get; }
    }

    public interface ICurrentMarket
    {
        IMarket GetCurrentMarket();
    }
}
