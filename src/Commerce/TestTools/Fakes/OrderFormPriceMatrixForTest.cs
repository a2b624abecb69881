/*
 * Subclass of OrderFormPriceMatrix fixed to USD currency that exposes ResetPrices, CommitPrices
 * and UpdateDiscount through public Call wrappers, so tests can run each step directly. The
 * one-argument constructor passes null as the campaign folder root.
 */
using EPiServer.Commerce.Marketing;
using EPiServer.Commerce.Order;
using EPiServer.Core;
using Mediachase.Commerce;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class OrderFormPriceMatrixForTest : OrderFormPriceMatrix
    {
        public OrderFormPriceMatrixForTest(IOrderForm orderForm)
            : base(orderForm, null, Currency.USD)
        {
        }

        public OrderFormPriceMatrixForTest(IOrderForm orderForm, ContentReference campaignFolderRoot)
            : base(orderForm, campaignFolderRoot, Currency.USD)
        {
        }

        public void CallResetPrices()
        {
            ResetPrices();
        }

        public void CallCommitPrices(AffectedEntries prices)
        {
            CommitPrices(prices);
        }

        public void CallUpdateDiscount(DiscountUpdater updater)
        {
            UpdateDiscount(updater);
        }
    }
}
