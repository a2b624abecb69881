/*
 * Creates catalog nodes for tests and saves them through the catalog system taken from the service
 * locator. CreateNode builds a new DTO holding one node row with the "CatalogNodeEx" meta class
 * and one SEO row, then saves it. NodeId and SetMetaFields read the first node row, so CreateNode
 * must run before them. Calling CreateNode again replaces Node with the newer node.
 */
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using System.Collections.Generic;
using System.Linq;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class NodeBuilder
    {
        private readonly ICatalogSystem _catalogSystem;

        public NodeBuilder()
        {
            _catalogSystem = ServiceLocator.Current.GetInstance<ICatalogSystem>();
        }

        public CatalogNodeDto Node { get; private set; }

        /// <summary>
        /// Returns 0 when the DTO has no node rows. It throws if CreateNode has not run, because
        /// Node is still null.
        /// </summary>
        public int NodeId => Node.CatalogNode.Count <= 0 ? 0 : Node.CatalogNode.First().CatalogNodeId;

        public NodeBuilder CreateNode(
            string code,
            string name = null,
            int? parentNodeId = null,
            int? catalogId = null,
            bool isActive = true,
            string uri = null,
            string uriSegment = null,
            string seoLanguageCode = null)
        {
            SetupBaseNodeDto(code, name, parentNodeId, catalogId, isActive, uri, uriSegment, seoLanguageCode);
            _catalogSystem.SaveCatalogNode(Node);

            return this;
        }

        public NodeBuilder SetMetaFields(IDictionary<string, object> metaObjectValues = null, string language = null)
        {
            // The language goes only into CreateMetaObject. The shared meta data context is used
            // unchanged, and the fixed name and description always apply.
            var metaObject = DefaultObjects.CreateMetaObject("CatalogNodeEx", Node.CatalogNode[0].CatalogNodeId, "NEW CAMERA", "Testing Description", language, metaObjectValues);
            metaObject.AcceptChanges(CatalogContext.MetaDataContext);
            return this;
        }

        private void SetupBaseNodeDto(string code,
            string name = null,
            int? parentNodeId = null,
            int? catalogId = null,
            bool isActive = true,
            string uri = null,
            string uriSegment = null,
            string seoLanguageCode = null)
        {
            // Create category
            Node = new CatalogNodeDto();
            // A null name falls back to the code, and a null parentNodeId is passed through to the
            // row as it is.
            Node.CatalogNode.ImportRow(DefaultObjects.CreateNodeRow(code, name ?? code, catalogId, parentNodeId, "CatalogNodeEx", isActive));
            // The URI and URI segment default to the code, so CreateNode("cams") uses "cams" for
            // both.
            Node.CatalogItemSeo.ImportRow(DefaultObjects.CreateNodeItemSeoRow(Node.CatalogNode[0].CatalogNodeId, uri ?? code, uriSegment ?? code, seoLanguageCode));
        }
    }
}
