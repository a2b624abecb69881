// A plain stand-in of the platform's types in the namespace EPiServer.DataAccess, written from how src/ uses them.
namespace EPiServer.DataAccess
{
    public enum SaveAction
    {
        Save = 1,
        Publish = 2
    }

    public static class SaveActionExtensions
    {
        // The primary action is the low byte; higher bits would be option flags.
        public static SaveAction GetPrimaryAction(this SaveAction saveAction)
        {
            return saveAction & (SaveAction)0xFF;
        }
    }
}
