// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Marketing, written from how src/ uses them.
namespace Mediachase.Commerce.Marketing
{
    public class MarketingOptions
    {
    }
}
