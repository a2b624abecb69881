// A plain stand-in of the platform's types in the namespace EPiServer.Commerce, written from how src/ uses them.
using System.Collections.Generic;
using EPiServer.Core;
using Mediachase.Commerce.Catalog;

namespace EPiServer.Commerce
{
    public class ReferenceConverter
    {
        public ReferenceConverter(object entryIdentityResolver, object nodeIdentityResolver)
        {
        }

        public ContentReference GetContentLink(int id, CatalogContentType type, int version)
        {
            return new ContentReference(((int)type << 28) | id, version, "CatalogContent");
        }

        public CatalogContentType GetContentType(ContentReference contentLink)
        {
            return (CatalogContentType)(contentLink.ID >> 28);
        }

        public virtual ContentReference GetContentLink(string code)
        {
            return null;
        }

        public virtual IDictionary<string, ContentReference> GetContentLinks(IEnumerable<string> codes)
        {
            return null;
        }

        public virtual IDictionary<string, ContentReference> GetContentLinks(IEnumerable<string> codes, CatalogContentType type)
        {
            return null;
        }

        public virtual string GetCode(ContentReference contentLink)
        {
            return null;
        }
    }
}
