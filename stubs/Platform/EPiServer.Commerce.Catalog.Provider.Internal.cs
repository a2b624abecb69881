// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Catalog.Provider.Internal, written from how src/ uses them.
using EPiServer.DataAccess;

namespace EPiServer.Commerce.Catalog.Provider.Internal
{
    public static class SaveActionExtensions
    {
        // The primary action is the low byte; higher bits would be option flags.
        public static SaveAction GetPrimaryAction(this SaveAction saveAction)
        {
            return saveAction & (SaveAction)0xFF;
        }
    }
}
