/*
 * An empty IPayment for tests that need a payment object with no data.
 */
using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakePayment : IPayment
    {
    }
}
