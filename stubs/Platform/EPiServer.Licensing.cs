// A plain stand-in of the platform's types in the namespace EPiServer.Licensing, written from how src/ uses them.
using System;

namespace EPiServer.Licensing
{
    public class LicenseException : Exception
    {
        public LicenseException(string message)
            : base(message)
        {
        }
    }
}
