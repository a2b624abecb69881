/*
 * An IOrderAddress for tests whose fields are plain settable strings.
 */
using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeOrderAddress : IOrderAddress
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string City { get; set; }

        public string CountryCode { get; set; }

        public string RegionName { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Returns an address with every field null, with no factory or order group needed.
        /// </summary>
        public static FakeOrderAddress CreateOrderAddress()
        {
            return new FakeOrderAddress();
        }
    }
}
