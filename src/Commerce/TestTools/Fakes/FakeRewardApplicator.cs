/*
 * Wraps the entry reward applicator so tests can see which discount paths ran: each override
 * raises its own flag and then defers to the base logic, returning its result unchanged. Flags are
 * only ever set to true, so one instance reports every path it has run since it was created.
 */
using EPiServer.Commerce.Marketing;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeRewardApplicator : EntryRewardApplicator
    {
        #region Properties

        /// <summary>
        /// Set by ApplyDiscount, which takes a discount amount, not by a method named like this
        /// flag.
        /// </summary>
        public bool ApplyRewardUsingAmountCalled { get; private set; }

        public bool ApplyRewardUsingPercentageCalled { get; private set; }

        public bool ApplyRewardUsingFreeItemsCalled { get; private set; }

        public bool AddGiftCalled { get; private set; }

        #endregion

        #region Protected Methods

        protected override decimal ApplyDiscount(AffectedEntries item, decimal discountAmount, PromotionProcessorContext processorContext)
        {
            // The flag is raised before the base call, so it stays true even if that call throws.
            this.ApplyRewardUsingAmountCalled = true;

            return base.ApplyDiscount(item, discountAmount, processorContext);
        }

        protected override decimal ApplyFreeItems(AffectedEntries item, PromotionProcessorContext processorContext)
        {
            this.ApplyRewardUsingFreeItemsCalled = true;

            return base.ApplyFreeItems(item, processorContext);
        }

        protected override decimal ApplyPercentage(AffectedEntries item, decimal percentage, PromotionProcessorContext processorContext)
        {
            this.ApplyRewardUsingPercentageCalled = true;

            return base.ApplyPercentage(item, percentage, processorContext);
        }

        protected override decimal AddGiftItem(AffectedEntries item, PromotionProcessorContext processorContext)
        {
            this.AddGiftCalled = true;

            return base.AddGiftItem(item, processorContext);
        }

        #endregion
    }
}
