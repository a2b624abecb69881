using System.Collections.Generic;
using EPiServer.Commerce.Marketing;
using EPiServer.Commerce.Order;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Pricing;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeGiftItemFactory : GiftItemFactory
    {
        /// <summary>
        /// Passes nulls to the base; the override below never uses those dependencies.
        /// </summary>
        public FakeGiftItemFactory() : this(null, null, null)
        {
        }
        
        public FakeGiftItemFactory(IContentLoader contentLoader, IPriceService priceService, IOrderGroupFactory orderGroupFactory) : base(contentLoader, priceService, orderGroupFactory)
        {
        }

        public override AffectedEntries CreateGiftItems(IEnumerable<ContentReference> applicableContentLinks, PromotionProcessorContext processorContext)
        {
            return new AffectedEntries(new List<PriceEntry>());
        }
    }
}
