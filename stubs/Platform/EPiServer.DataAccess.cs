// A plain stand-in of the platform's types in the namespace EPiServer.DataAccess, written from how src/ uses them.
namespace EPiServer.DataAccess
{
    public enum SaveAction
    {
        Save = 1,
        Publish = 2
    }
}
