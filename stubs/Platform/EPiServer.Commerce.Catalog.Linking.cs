// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Catalog.Linking, written from how src/ uses them.
namespace EPiServer.Commerce.Catalog.Linking
{
    public interface IRelationRepository
    {
    }
}
