/*
 * Concrete shipping promotion that adds nothing to its ShippingPromotion base.
 */
using EPiServer.Commerce.Marketing;

namespace EPiServer.Commerce.TestTools.ContentData
{
    public class TestShippingPromotion : ShippingPromotion
    {
    }
}
