/*
 * Resolves catalog codes to content links, and links back to codes, by scanning every descendant
 * of a root link in a content loader. The base constructor receives null arguments. GetContentLink
 * and the two-type GetContentLinks both build on the overload that takes a content type. That
 * overload loads each descendant of the requested type and keeps those whose code was asked for.
 * GetCode loads one item and reads the Code of an entry or a node. Each call walks the whole tree
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Core;
using Mediachase.Commerce.Catalog;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class ScanningReferenceConverter : ReferenceConverter
    {
        private readonly IContentLoader _source;
        private readonly ContentReference _rootLink;

        public ScanningReferenceConverter(IContentLoader source, ContentReference rootLink)
            : base(null, null)
        {
            _source = source;
            _rootLink = rootLink;
        }

        public override ContentReference GetContentLink(string code)
        {
            ContentReference result;
            // Returns null when no entry or node carries the code.
            return GetContentLinks(new[] { code }).TryGetValue(code, out result) ? result : null;
        }

        public override IDictionary<string, ContentReference> GetContentLinks(IEnumerable<string> codes)
        {
            // Entry results are filled first and node results are added to them. Add throws if the
            // same code belongs to both an entry and a node.
            var resultForEntries = GetContentLinks(codes, CatalogContentType.CatalogEntry);
            foreach (var item in GetContentLinks(codes, CatalogContentType.CatalogNode))
            {
                resultForEntries.Add(item);
            }
            return resultForEntries;
        }

        public override IDictionary<string, ContentReference> GetContentLinks(IEnumerable<string> codes, CatalogContentType type)
        {
            var items = _source.GetDescendents(_rootLink).Where(x => GetContentType(x) == type);

            switch (type)
            {
                case CatalogContentType.CatalogEntry:
                    // Items that fail to load or have empty codes are dropped. When codes repeat,
                    // the first item in descendant order wins: two entries coded "A" yield the
                    // link of the first one scanned.
                    return items.Select(x => _source.Get<EntryContentBase>(x))
                        .Where(c => c != null)
                        .Where(c => !string.IsNullOrEmpty(c.Code))
                        .Where(c => codes.Contains(c.Code))
                        .GroupBy(c => c.Code)
                        .ToDictionary(g => g.Key, g => g.First().ContentLink);
                case CatalogContentType.CatalogNode:
                    return items.Select(x => _source.Get<NodeContent>(x))
                        .Where(c => c != null)
                        .Where(c => !string.IsNullOrEmpty(c.Code))
                        .Where(c => codes.Contains(c.Code))
                        .GroupBy(c => c.Code)
                        .ToDictionary(g => g.Key, g => g.First().ContentLink);
                // Content types other than entry or node resolve to an empty dictionary.
                default:
                    return new Dictionary<string, ContentReference>();
            }
        }

        public override string GetCode(ContentReference contentLink)
        {
            CatalogContentBase item;
            // Returns null both when the link cannot be loaded as catalog content and when the
            // item is neither an entry nor a node.
            if (!_source.TryGet(contentLink, out item))
            {
                return null;
            }

            var entry = item as EntryContentBase;
            if (entry != null)
            {
                return entry.Code;
            }

            var node = item as NodeContent;
            if (node != null)
            {
                return node.Code;
            }

            return null;
        }
    }
}
