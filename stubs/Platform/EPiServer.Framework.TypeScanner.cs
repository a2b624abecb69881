// A plain stand-in of the platform's types in the namespace EPiServer.Framework.TypeScanner, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EPiServer.Framework.TypeScanner
{
    public interface ITypeScannerLookup : IEnumerable<Type>
    {
        IEnumerable<Type> AllTypes { get; }
        void Add(Type type);
        void Delete(Type type);
        void AddTypesInAssemblyUsingScanType(Assembly assembly);
    }
}
