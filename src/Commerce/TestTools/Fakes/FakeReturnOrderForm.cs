/*
 * A FakeOrderForm that also counts as an IReturnOrderForm, keeping its shipment handling; its
 * factory sets only Properties.
 */
using System.Collections;
using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeReturnOrderForm : FakeOrderForm, IReturnOrderForm
    {
        public static FakeReturnOrderForm CreateReturnOrderForm(Hashtable properties)
        {
            return new FakeReturnOrderForm { Properties = properties };
        }
    }
}
