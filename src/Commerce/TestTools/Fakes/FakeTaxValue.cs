/*
 * Plain settable ITaxValue holding a percentage, names and tax type, with no validation.
 */
using EPiServer.Commerce.Order;
using Mediachase.Commerce.Orders;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeTaxValue : ITaxValue
    {
        public double Percentage { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public TaxType TaxType { get; set; }
    }
}
