// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Security, written from how src/ uses them.
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace Mediachase.Commerce.Security
{
    public static class PrincipalExtensions
    {
        // A signed-in user's contact id follows from the user name; an anonymous user has none.
        public static Guid GetContactId(this IPrincipal principal)
        {
            var name = principal.Identity?.Name;
            return string.IsNullOrEmpty(name) ? Guid.Empty : new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name)));
        }
    }
}
