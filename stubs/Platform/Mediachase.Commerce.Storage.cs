// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Storage, written from how src/ uses them.
namespace Mediachase.Commerce.Storage
{
    public abstract class MetaStorageBase
    {
    }
}
