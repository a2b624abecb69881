// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Pricing, written from how src/ uses them.
namespace Mediachase.Commerce.Pricing
{
    public interface IPriceService
    {
    }
}
