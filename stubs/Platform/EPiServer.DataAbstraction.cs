// A plain stand-in of the platform's types in the namespace EPiServer.DataAbstraction, written from how src/ uses them.
namespace EPiServer.DataAbstraction
{
    public class ContentTypeModelRepository
    {
    }
}
