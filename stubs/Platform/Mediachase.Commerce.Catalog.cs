// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Catalog, written from how src/ uses them.
using EPiServer.DataAbstraction;
using Mediachase.MetaDataPlus;

namespace Mediachase.Commerce.Catalog
{
    public enum CatalogContentType
    {
        Root,
        Catalog,
        CatalogNode,
        CatalogEntry
    }

    public class CatalogOptions
    {
    }

    public class ApplicationContext
    {
        private readonly ContentTypeModelRepository _contentTypeModelRepository;
        private readonly MetaDataOptions _metaDataOptions;

        public ApplicationContext(ContentTypeModelRepository contentTypeModelRepository, MetaDataOptions metaDataOptions, CatalogOptions catalogOptions)
        {
            _contentTypeModelRepository = contentTypeModelRepository;
            _metaDataOptions = metaDataOptions;
        }

        public virtual bool HasContentModelTypes => _contentTypeModelRepository != null;

        public virtual bool DisableVersionSync => _metaDataOptions.DisableVersionSync;
    }
}
