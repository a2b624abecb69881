/*
 * Builds a redemption description from affected objects; a single object is wrapped in a
 * one-element array and passed on like a list.
 */
using System.Collections.Generic;

using EPiServer.Commerce.Marketing;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeRedemptionDescription : RedemptionDescription
    {
        public FakeRedemptionDescription(IAffectedObject affectedObject)
            : this(new[] { affectedObject })
        {
        }

        public FakeRedemptionDescription(IEnumerable<IAffectedObject> affectedObjects)
            : base(affectedObjects)
        {
        }
    }
}
