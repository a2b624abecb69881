/*
 * Builds a tree of test catalogs, nodes and variation entries from a nested description and
 * returns content links to everything it creates. Create resolves the catalog that owns the parent
 * node, then CreateInternal runs the same steps for each of Count copies. It first makes a catalog
 * when no catalog id is known, otherwise a node. It then adds EntryCount variations and recurses
 * into each child structure with the new catalog id, node id and languages. Links come out in
 * pre-order: each catalog or node, then its entries, then its descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class CatalogStructure
    {
        private readonly ReferenceConverter _referenceConverter;
        private readonly ICatalogSystem _catalogSystem;
        public CatalogStructure()
        {
            _referenceConverter = ServiceLocator.Current.GetInstance<ReferenceConverter>();
            _catalogSystem = ServiceLocator.Current.GetInstance<ICatalogSystem>();
            // Default: one catalog or node per level, with no entries unless EntryCount is set.
            Count = 1;
            IsActive = true;
            EntryIsActive = true;
        }

        public int Count { get; set; }
        public string[] Languages { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Called once per language to supply meta field values for each created node.
        /// </summary>
        public Func<string, IDictionary<string, object>> MetaValueFactory { get; set; }
        public Action<NodeBuilder> Customization { get; set; }
        public int EntryCount { get; set; }
        public bool EntryIsActive { get; set; }
        public Func<string, IDictionary<string, object>> EntryMetaValueFactory { get; set; }
        public Action<EntryBuilder> EntryCustomization { get; set; }
        public IEnumerable<CatalogStructure> Nodes { get; set; }

        public IList<ContentReference> Create(int? parentNodeId = null)
        {
            int? catalogId = null;
            // A null parentNodeId fails this lifted comparison, as does zero. A parent node that
            // cannot be found also leaves catalogId null, so the top level then builds new
            // catalogs instead of nodes.
            if (parentNodeId > 0)
            {
                var catalogNode = _catalogSystem.GetCatalogNodeDto(parentNodeId.Value).CatalogNode
                    .FirstOrDefault();
                if (catalogNode != null)
                {
                    catalogId = catalogNode.CatalogId;
                }
            }

            // ToList drains the lazy iterator so that all catalog data is written before Create
            // returns.
            return CreateInternal(catalogId, parentNodeId).ToList();
        }

        /// <summary>
        /// Because this is an iterator, nothing is created until the caller enumerates it, and
        /// creation happens in step with enumeration.
        /// </summary>
        private IEnumerable<ContentReference> CreateInternal(int? catalogId = null, int? parentNodeId = null,
            IEnumerable<string> parentLanguages = null)
        {
            // Languages set on this level override those inherited from the parent; with neither,
            // nodes and entries get no per-language meta fields.
            var languages = (Languages ?? parentLanguages ?? Enumerable.Empty<string>()).ToArray();
            for (var i = 0; i < Count; i++)
            {
                var currentCatalogId = catalogId;
                var currentNodeId = 0;
                // Only the outermost level can take this branch, because children always receive
                // the catalog id produced here or by Create.
                if (!catalogId.HasValue)
                {
                    var catalog = BuildCatalog(languages);
                    currentCatalogId = catalog.CatalogId;
                    // Entries and child nodes of a catalog are created with 0 as their parent node
                    // id.
                    currentNodeId = 0;
                    // The list is replaced by the languages stored on the saved catalog. Because
                    // it is declared outside the loop, later iterations pass this list to
                    // BuildCatalog.
                    languages = catalog.CatalogRow.GetCatalogLanguageRows().Select(r => r.LanguageCode).ToArray();
                    yield return _referenceConverter.GetContentLink(catalog.CatalogId, CatalogContentType.Catalog, 0);
                }
                else
                {
                    var node = BuildNode(catalogId, parentNodeId, languages);
                    currentNodeId = node.NodeId;
                    yield return _referenceConverter.GetContentLink(node.NodeId, CatalogContentType.CatalogNode, 0);
                }

                for (var j = 0; j < EntryCount; j++)
                {
                    var entry = CreateEntry(currentCatalogId, currentNodeId, languages);
                    yield return _referenceConverter.GetContentLink(entry.EntryId, CatalogContentType.CatalogEntry, 0);
                }

                if (Nodes != null)
                {
                    foreach (var child in Nodes)
                    {
                        // A child uses its own Languages if set, otherwise the list resolved at
                        // this level.
                        var entries = child.CreateInternal(currentCatalogId, currentNodeId, languages);
                        foreach (var entryLink in entries)
                        {
                            yield return entryLink;
                        }
                    }
                }
            }
        }

        private static CatalogBuilder BuildCatalog(string[] languages)
        {
            var catalogBuilder = new CatalogBuilder();
            catalogBuilder.CreateCatalog(GetUniqueString(), 1, "eur", "kgs", "en", "cm", languages);
            return catalogBuilder;
        }
        
        private NodeBuilder BuildNode(int? catalogId, int? parentNodeId, string[] languages)
        {
            var nodeBuilder = new NodeBuilder();
            var code = GetUniqueString();
            nodeBuilder.CreateNode(code, code, parentNodeId, catalogId, IsActive);
            foreach (var lang in languages)
            {
                nodeBuilder.SetMetaFields(MetaValueFactory?.Invoke(lang));
            }

            // Runs after creation and meta field setup, so it sees the finished node.
            Customization?.Invoke(nodeBuilder);
            return nodeBuilder;
        }
        
        private EntryBuilder CreateEntry(int? catalogId, int? parentNodeId, string[] languages)
        {
            var entryBuilder = new EntryBuilder();
            var code = GetUniqueString();
            entryBuilder.CreateVariation(code, code, parentNodeId, catalogId, EntryIsActive);
            foreach (var lang in languages)
            {
                var fieldValues = EntryMetaValueFactory?.Invoke(lang);
                entryBuilder.SetMetaFields(fieldValues, lang);
            }

            EntryCustomization?.Invoke(entryBuilder);
            return entryBuilder;
        }

        private static string GetUniqueString()
        {
            // Yields 32 hex characters, used as both code and name so that repeated runs do not
            // collide.
            return Guid.NewGuid().ToString().Replace("-", "");
        }
    }
}
