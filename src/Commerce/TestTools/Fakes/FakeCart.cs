using EPiServer.Commerce.Order;
using EPiServer.Commerce.Storage;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeCart : FakeOrderGroup, ICart
    {
    }
}
