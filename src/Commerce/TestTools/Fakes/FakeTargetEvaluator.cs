/*
 * Target evaluator that counts every line item as matching. GetApplicableCodes returns the codes
 * of all line items in their order and ignores targets and matchRecursive. Both constructors pass
 * null for most base dependencies along with default MarketingOptions; the second one also passes
 * a ReferenceConverter and keeps it.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Marketing;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Marketing;
using EPiServer.Core;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Framework.Cache;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeTargetEvaluator : CollectionTargetEvaluator
    {
        private readonly ReferenceConverter _referenceConverter;
        public FakeTargetEvaluator() : base(null, null, null, null, new MarketingOptions(), null)
        {
        }

        public FakeTargetEvaluator(ReferenceConverter referenceConverter) 
            : base(null, null, referenceConverter, null, new MarketingOptions(), null)
        {
            _referenceConverter = referenceConverter;
        }


        public override IList<string> GetApplicableCodes(IEnumerable<EPiServer.Commerce.Order.ILineItem> lineItemsInOrder, IEnumerable<ContentReference> targets, bool matchRecursive)
        {
            // Two line items with the same code both stay in the returned list.
            return lineItemsInOrder.Select(x => x.Code).ToList();
        }
    }
}
