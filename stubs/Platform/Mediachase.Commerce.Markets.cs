// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Markets, written from how src/ uses them.
using System.Collections.Generic;
using System.Globalization;

namespace Mediachase.Commerce.Markets
{
    public interface IMarketService
    {
        IMarket GetMarket(MarketId marketId);
        IEnumerable<IMarket> GetAllMarkets();
        void CreateMarket(IMarket market);
    }

    public class MarketImpl : IMarket
    {
        public MarketImpl(MarketId marketId)
        {
            MarketId = marketId;
        }

        public MarketId MarketId { get; }
        public Currency DefaultCurrency { get; set; }
        public CultureInfo DefaultLanguage { get; set; }
        public string MarketName { get; set; }
        public string MarketDescription { get; set; }
    }

    // The platform's markets in memory; the current market is the default one.
    public class InMemoryMarketService : IMarketService, ICurrentMarket
    {
        private readonly Dictionary<MarketId, IMarket> _markets = new Dictionary<MarketId, IMarket>();

        public IMarket GetMarket(MarketId marketId)
        {
            return _markets.TryGetValue(marketId, out var market) ? market : null;
        }

        public IEnumerable<IMarket> GetAllMarkets()
        {
            return _markets.Values;
        }

        public void CreateMarket(IMarket market)
        {
            _markets.Add(market.MarketId, market);
        }

        public IMarket GetCurrentMarket()
        {
            return GetMarket(MarketId.Default);
        }
    }
}
