// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Marketing, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Commerce.Order;
using EPiServer.Core;
using EPiServer.Framework.Cache;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Marketing;
using Mediachase.Commerce.Pricing;

namespace EPiServer.Commerce.Marketing
{
    public class ScheduleData
    {
        public DateTime ValidFrom { get; set; }
        public DateTime ValidUntil { get; set; }
    }

    public class PromotionData : BasicContent
    {
        public bool IsActive { get; set; }
        public ScheduleData Schedule { get; } = new ScheduleData();
    }

    public class EntryPromotion : PromotionData
    {
    }

    public class OrderPromotion : PromotionData
    {
    }

    public class ShippingPromotion : PromotionData
    {
    }

    public class SalesCampaign : BasicContent
    {
        public DateTime ValidFrom { get; set; }
        public DateTime ValidUntil { get; set; }
        public bool IsActive { get; set; }
        public IList<string> TargetMarkets { get; set; }
    }

    public static class SalesCampaignFolder
    {
        public static ContentReference CampaignRoot { get; set; }
    }

    public interface IAffectedObject
    {
    }

    public class PriceEntry
    {
        public ILineItem ParentItem { get; set; }
        public decimal Price { get; set; }
    }

    public class AffectedEntries : IAffectedObject
    {
        public AffectedEntries(IEnumerable<PriceEntry> priceEntries)
        {
            PriceEntries = priceEntries.ToList();
        }

        public IList<PriceEntry> PriceEntries { get; }
    }

    public class PromotionProcessorContext
    {
    }

    public class RedemptionDescription
    {
        /// <summary>
        /// The affected objects are dropped in this stub; the platform's RedemptionDescription
        /// keeps them in its AffectedObjects.
        /// </summary>
        public RedemptionDescription(IEnumerable<IAffectedObject> affectedObjects)
        {
        }
    }

    public abstract class GiftItemFactory
    {
        protected GiftItemFactory(IContentLoader contentLoader, IPriceService priceService, IOrderGroupFactory orderGroupFactory)
        {
        }

        public abstract AffectedEntries CreateGiftItems(IEnumerable<ContentReference> applicableContentLinks, PromotionProcessorContext processorContext);
    }

    public enum RewardType
    {
        Money,
        Percentage,
        FreeItem,
        GiftItem
    }

    public class EntryRewardApplicator
    {
        public decimal ApplyReward(AffectedEntries item, RewardType rewardType, decimal value, PromotionProcessorContext processorContext)
        {
            switch (rewardType)
            {
                case RewardType.Money:
                    return ApplyDiscount(item, value, processorContext);
                case RewardType.Percentage:
                    return ApplyPercentage(item, value, processorContext);
                case RewardType.FreeItem:
                    return ApplyFreeItems(item, processorContext);
                default:
                    return AddGiftItem(item, processorContext);
            }
        }

        protected virtual decimal ApplyDiscount(AffectedEntries item, decimal discountAmount, PromotionProcessorContext processorContext)
        {
            return Math.Min(discountAmount, Total(item));
        }

        protected virtual decimal ApplyPercentage(AffectedEntries item, decimal percentage, PromotionProcessorContext processorContext)
        {
            return Total(item) * percentage / 100;
        }

        protected virtual decimal ApplyFreeItems(AffectedEntries item, PromotionProcessorContext processorContext)
        {
            return Total(item);
        }

        protected virtual decimal AddGiftItem(AffectedEntries item, PromotionProcessorContext processorContext)
        {
            return Total(item);
        }

        private static decimal Total(AffectedEntries item)
        {
            return item.PriceEntries.Sum(p => p.Price);
        }
    }

    public abstract class CollectionTargetEvaluator
    {
        protected CollectionTargetEvaluator(IContentLoader contentLoader, IRelationRepository relationRepository, ReferenceConverter referenceConverter, ISynchronizedObjectInstanceCache cache, MarketingOptions marketingOptions, CatalogOptions catalogOptions)
        {
        }

        public abstract IList<string> GetApplicableCodes(IEnumerable<ILineItem> lineItemsInOrder, IEnumerable<ContentReference> targets, bool matchRecursive);
    }

    public delegate void DiscountUpdater(ILineItem lineItem, decimal discount);

    public class OrderFormPriceMatrix
    {
        private readonly IOrderForm _orderForm;
        private readonly Dictionary<ILineItem, decimal> _prices = new Dictionary<ILineItem, decimal>();

        public OrderFormPriceMatrix(IOrderForm orderForm, ContentReference campaignFolderRoot, Currency currency)
        {
            _orderForm = orderForm;
            ResetPrices();
        }

        public decimal GetDiscountedPrice(ILineItem lineItem)
        {
            return _prices[lineItem];
        }

        protected void ResetPrices()
        {
            foreach (var lineItem in _orderForm.GetAllLineItems())
            {
                _prices[lineItem] = lineItem.PlacedPrice * lineItem.Quantity;
            }
        }

        protected void CommitPrices(AffectedEntries prices)
        {
            foreach (var entry in prices.PriceEntries)
            {
                _prices[entry.ParentItem] = entry.Price;
            }
        }

        protected void UpdateDiscount(DiscountUpdater updater)
        {
            foreach (var price in _prices)
            {
                updater(price.Key, price.Key.PlacedPrice * price.Key.Quantity - price.Value);
            }
        }
    }
}
