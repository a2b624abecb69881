// A plain stand-in of the platform's types in the namespace EPiServer.DataAnnotations, written from how src/ uses them.
using System;

namespace EPiServer.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentTypeAttribute : Attribute
    {
    }
}
