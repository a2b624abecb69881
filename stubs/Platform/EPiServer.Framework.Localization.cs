// A plain stand-in of the platform's types in the namespace EPiServer.Framework.Localization, written from how src/ uses them.
using System.Globalization;

namespace EPiServer.Framework.Localization
{
    public interface ICurrentCultureAccessor
    {
        CultureInfo CurrentUICulture { get; set; }
        CultureInfo CurrentCulture { get; set; }
    }
}
