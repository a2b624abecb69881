// A plain stand-in of the platform's types in the namespace EPiServer.Commerce, written from how src/ uses them.
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Core;
using Mediachase.Commerce.Catalog;

namespace EPiServer.Commerce
{
    // Catalog content links carry the content type in the high bits of the id.
    public class ReferenceConverter
    {
        private readonly IContentLoader _contentLoader;
        private readonly ICatalogSystem _catalogSystem;

        public ReferenceConverter(IContentLoader contentLoader, ICatalogSystem catalogSystem)
        {
            _contentLoader = contentLoader;
            _catalogSystem = catalogSystem;
        }

        public ContentReference GetContentLink(int id, CatalogContentType type, int version)
        {
            return new ContentReference(((int)type << 28) | id, version, "CatalogContent");
        }

        public CatalogContentType GetContentType(ContentReference contentLink)
        {
            return contentLink.ProviderName == "CatalogContent" ? (CatalogContentType)(contentLink.ID >> 28) : CatalogContentType.Root;
        }

        public virtual ContentReference GetContentLink(string code)
        {
            // An unknown code gives null in this stub, where the platform gives
            // ContentReference.EmptyReference.
            return GetContentLinks(new[] { code }).Values.FirstOrDefault();
        }

        public virtual IDictionary<string, ContentReference> GetContentLinks(IEnumerable<string> codes)
        {
            return GetContentLinks(codes, CatalogContentType.CatalogEntry).Concat(GetContentLinks(codes, CatalogContentType.CatalogNode)).ToDictionary(p => p.Key, p => p.Value);
        }

        public virtual IDictionary<string, ContentReference> GetContentLinks(IEnumerable<string> codes, CatalogContentType type)
        {
            return codes.Select(code => (code, id: type == CatalogContentType.CatalogEntry
                    ? _catalogSystem.GetCatalogEntryDto(code, null).CatalogEntry.FirstOrDefault()?.CatalogEntryId
                    : _catalogSystem.GetCatalogNodeDto(code, null).CatalogNode.FirstOrDefault()?.CatalogNodeId))
                .Where(p => p.id.HasValue)
                .ToDictionary(p => p.code, p => GetContentLink(p.id.Value, type, 0));
        }

        public virtual string GetCode(ContentReference contentLink)
        {
            return _contentLoader.TryGet(contentLink, out EntryContentBase entry) ? entry.Code
                : _contentLoader.TryGet(contentLink, out NodeContent node) ? node.Code : null;
        }
    }
}
