// A plain stand-in of the platform's types in the namespace EPiServer.Security, written from how src/ uses them.
using System.Security.Principal;
using System.Threading;

namespace EPiServer.Security
{
    public enum AccessLevel
    {
        NoAccess = 0,
        Read = 1
    }

    public static class PrincipalInfo
    {
        public static IPrincipal CurrentPrincipal => Thread.CurrentPrincipal ?? new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
    }
}
