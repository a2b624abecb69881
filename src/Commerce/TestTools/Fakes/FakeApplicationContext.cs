/*
 * An application context whose HasContentModelTypes and DisableVersionSync can be forced by tests.
 * A null setting falls back to the base value.
 */
using EPiServer.DataAbstraction;
using Mediachase.MetaDataPlus;
using Mediachase.Commerce.Catalog;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeApplicationContext : ApplicationContext
    {
        private bool? _hasContentModelTypes;
        private bool? _disableVersionSync;
        private readonly MetaDataOptions _metaDataOptions;

        public FakeApplicationContext(ContentTypeModelRepository contentTypeModelRepository, MetaDataOptions metaDataOptions, CatalogOptions catalogOptions)
            : base(contentTypeModelRepository, metaDataOptions, catalogOptions)
        {
            _metaDataOptions = metaDataOptions;
        }

        public void SetContentModelTypes(bool? value)
        {
            _hasContentModelTypes = value;
        }

        public void SetDisableVersionSync(bool? value)
        {
            _disableVersionSync = value;
            // The value is also written into the kept metadata options, with null written as
            // false. Code that reads those options then sees the setting as well.
            _metaDataOptions.DisableVersionSync = value.HasValue ? value.Value : false;
        }

        public override bool HasContentModelTypes
        {
            get
            {
                return _hasContentModelTypes.HasValue ? _hasContentModelTypes.Value : base.HasContentModelTypes;
            }
        }

        public override bool DisableVersionSync
        {
            get
            {
                return _disableVersionSync.HasValue ? _disableVersionSync.Value : base.DisableVersionSync;
            }
        }
    }
}
