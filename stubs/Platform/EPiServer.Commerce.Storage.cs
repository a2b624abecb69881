// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Storage, written from how src/ uses them.
namespace EPiServer.Commerce.Storage
{
    public class OrderGroupStorage
    {
    }
}
