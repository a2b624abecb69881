/*
 * Holds a list of types filled only through Add and AddTypesInAssemblyUsingScanType, and both
 * AllTypes and enumeration read that same list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EPiServer.Framework.TypeScanner;

namespace EPiServer.Framework.TestTools
{
    internal class StaticTypeScannerLookup : ITypeScannerLookup
    {
        private readonly List<System.Type> _types = new List<System.Type>();

        public IEnumerable<System.Type> AllTypes
        {
            // Returns the list itself rather than a snapshot, so later Add or Delete calls show up
            // in a sequence already handed out.
            get { return _types; }
        }

        public void Add(System.Type t)
        {
            _types.Add(t);
        }

        public void Delete(System.Type t)
        {
            // List.Remove drops only the first matching entry, so a type added twice is still
            // present once afterwards.
            _types.Remove(t);
        }

        public void AddTypesInAssemblyUsingScanType(Assembly assembly)
        {
            // Adds every type the assembly defines, unfiltered and without checking for types
            // already in the list.
            _types.AddRange(assembly.DefinedTypes);
        }

        public IEnumerator<System.Type> GetEnumerator()
        {
            return AllTypes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
