// A plain stand-in of the platform's types in the namespace Mediachase.MetaDataPlus, written from how src/ uses them.
namespace Mediachase.MetaDataPlus
{
    public class MetaDataOptions
    {
        public bool DisableVersionSync { get; set; }
    }
}
