/*
 * Checks the catalog test helpers and builders against the commerce catalog system.
 * CatalogTestHelper.Initialize sets up markets, a root catalog, a node and a default variation.
 * Helpers and builders then create entries, nodes, catalogs, meta fields, associations and nested
 * structures, and the tests also cover the in-memory relation repository, the scanning reference
 * converter, the change listeners and the DefaultObjects factories. The constructor starts
 * initialization with the connection string Data Source=commerce and reinitializes the catalog;
 * xUnit builds a new instance per test. Catalog, Converter, Content and MetaValue read back what
 * was written, through the catalog system, version 0 content links and raw meta objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Commerce;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Commerce.TestTools.Catalog;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Events.ChangeNotification;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Managers;
using Mediachase.Commerce.InventoryService;
using Mediachase.Commerce.Markets;
using Mediachase.Commerce.Pricing;
using Mediachase.MetaDataPlus;
using Mediachase.MetaDataPlus.Configurator;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace EPiServer.TestTools.Tests
{
    public class CatalogTests
    {
        public CatalogTests()
        {
            InitializationEngine.Start(null, "Data Source=commerce");
            CatalogTestHelper.Initialize();
        }

        private static ICatalogSystem Catalog => ServiceLocator.Current.GetInstance<ICatalogSystem>();
        private static ReferenceConverter Converter => ServiceLocator.Current.GetInstance<ReferenceConverter>();

        private static T Content<T>(int id, CatalogContentType type) where T : IContent
        {
            return ServiceLocator.Current.GetInstance<IContentLoader>().Get<T>(Converter.GetContentLink(id, type, 0));
        }

        /// <summary>
        /// Loads the raw value array for one meta field of a stored object. The culture settings
        /// are changed on a clone rather than on MetaDataContext.Instance. With no language the
        /// current thread culture decides; otherwise the given language is read.
        /// </summary>
        private static object[] MetaValue(string metaClass, int id, string field, string language = null)
        {
            var context = MetaDataContext.Instance.Clone();
            context.UseCurrentThreadCulture = language == null;
            context.Language = language;
            return MetaObject.Load(context, id, MetaClass.Load(context, metaClass))[field];
        }

        [Fact]
        public void Initialize_CreatesMarketsCatalogNodeAndVariationOnce()
        {
            var markets = ServiceLocator.Current.GetInstance<IMarketService>();
            // The EU market defaults to EUR, and the US and default markets are the same instances
            // the helper exposes.
            Assert.Equal(Currency.EUR, markets.GetMarket(new MarketId("EU")).DefaultCurrency);
            Assert.Same(CatalogTestHelper.UsMarket, markets.GetMarket(new MarketId("US")));
            Assert.Same(CatalogTestHelper.DefaultMarket, markets.GetMarket(MarketId.Default));
            var catalog = Catalog.GetCatalogDto().Catalog.Single();
            Assert.Equal(("TESTROOTCATALOG", CatalogTestHelper.RootCatalogId), (catalog.Name, catalog.CatalogId));
            var node = Catalog.GetCatalogNodeDto("TESTCATALOGTNODE", null).CatalogNode.Single();
            Assert.Equal(CatalogTestHelper.DefaultCatalogNodeId, node.CatalogNodeId);
            Assert.Equal(CatalogTestHelper.DefaultVariationId, CatalogTestHelper.DefaultVariationDto.CatalogEntry.Single().CatalogEntryId);
            Assert.Equal("DEFAULTTESTVARIATION", Content<EntryContentBase>(CatalogTestHelper.DefaultVariationId, CatalogContentType.CatalogEntry).Code);

            // Calling Initialize again keeps all three IDs and still leaves a single catalog, so
            // setup adds no duplicates.
            var ids = (CatalogTestHelper.RootCatalogId, CatalogTestHelper.DefaultCatalogNodeId, CatalogTestHelper.DefaultVariationId);
            CatalogTestHelper.Initialize();
            Assert.Equal(ids, (CatalogTestHelper.RootCatalogId, CatalogTestHelper.DefaultCatalogNodeId, CatalogTestHelper.DefaultVariationId));
            Assert.Single(Catalog.GetCatalogDto().Catalog);
        }

        [Fact]
        public void CatalogTestHelper_CreatesAndDeletesEntriesNodesAndCatalogs()
        {
            // The Color value passed in metaObjectValues is stored next to the fixed display name.
            // The SEO row gets the fixed URL VARIATION-SEO-FRIENDLY-URL.aspx, and the entry's
            // parent is the default node.
            var variation = CatalogTestHelper.CreateVariationEntry("V1", metaObjectValues: new Dictionary<string, object> { { "Color", "red" } });
            var id = variation.CatalogEntry.Single().CatalogEntryId;
            Assert.Equal(id, variation.Variation.Single().CatalogEntryId);
            Assert.Equal((id, "VARIATION-SEO-FRIENDLY-URL.aspx"), (variation.CatalogItemSeo.Single().CatalogEntryId, variation.CatalogItemSeo.Single().Uri));
            Assert.Equal(new object[] { "VARIATION DISPLAY NAME" }, MetaValue("DefaultMetadataClass", id, "DisplayName"));
            Assert.Equal(new object[] { "red" }, MetaValue("DefaultMetadataClass", id, "Color"));
            var entry = Content<EntryContentBase>(id, CatalogContentType.CatalogEntry);
            Assert.Equal(Converter.GetContentLink(CatalogTestHelper.DefaultCatalogNodeId, CatalogContentType.CatalogNode, 0), entry.ParentLink);
            // Creating V1 again returns the same entry ID and still leaves one Variation row,
            // while a product entry gets no Variation row.
            Assert.Equal(id, CatalogTestHelper.CreateVariationEntry("V1").CatalogEntry.Single().CatalogEntryId);
            Assert.Single(Catalog.GetCatalogEntryDto("V1", null).Variation);
            Assert.Empty(CatalogTestHelper.CreateProductEntry("P1").Variation);

            // A node is created under the given parent. When a meta class name is given, the node
            // gets the display name NODENAME.
            var nodeId = CatalogTestHelper.CreateNode("N1", parentNodeId: CatalogTestHelper.DefaultCatalogNodeId).CatalogNode.Single().CatalogNodeId;
            Assert.Equal("N1", Content<NodeContent>(nodeId, CatalogContentType.CatalogNode).Code);
            var metaNodeId = CatalogTestHelper.CreateNode("N2", metaClassName: "DefaultMetadataClass").CatalogNode.Single().CatalogNodeId;
            Assert.Equal(new object[] { "NODENAME" }, MetaValue("DefaultMetadataClass", metaNodeId, "DisplayName"));
            // The first language, sv, becomes the default, and only the rest, en and de, are
            // stored as catalog language rows. The false argument makes the catalog inactive.
            var catalogId = CatalogTestHelper.CreateCatalog("C1", false, new[] { "sv", "en", "de" });
            var catalog = Catalog.GetCatalogDto().Catalog.Single(c => c.CatalogId == catalogId);
            Assert.Equal(("sv", false), (catalog.DefaultLanguage, catalog.IsActive));
            Assert.Equal(new[] { "en", "de" }, catalog.GetCatalogLanguageRows().Select(l => l.LanguageCode));

            // After deletion, neither the entry's code nor the node's ID returns any rows.
            CatalogTestHelper.DeleteEntry(id);
            CatalogTestHelper.DeleteNode(nodeId);
            Assert.Equal(0, Catalog.GetCatalogEntryDto("V1", null).CatalogEntry.Count);
            Assert.Equal(0, Catalog.GetCatalogNodeDto(nodeId).CatalogNode.Count);
        }

        [Fact]
        public void CatalogTestHelper_CreatesMetaFieldsWithValues()
        {
            // Each creator sets the data type: the plain field keeps the given type, the enum
            // field with false is EnumSingleValue, and the dictionary field with true is
            // DictionaryMultiValue.
            Assert.Equal(MetaDataType.ShortString, CatalogTestHelper.CreateMetaField("Plain", MetaDataType.ShortString).DataType);
            Assert.Equal(MetaDataType.EnumSingleValue, CatalogTestHelper.CreateEnumMetaField("Colors", false, new[] { "red" }).DataType);
            Assert.Equal(MetaDataType.DictionaryMultiValue, CatalogTestHelper.CreateDictionaryMetaField("Sizes", true, new[] { "S" }).DataType);
            // Added dictionary values are appended to the existing ones, giving S then M.
            // Attaching the field makes it appear in the class's MetaFields.
            CatalogTestHelper.AddValuesToDictionaryMetaField("Sizes", new[] { "M" });
            CatalogTestHelper.AddMetaFieldToMetaClass("DefaultMetadataClass", "Sizes");

            Assert.Equal(new[] { "red" }, MetaField.Load(MetaDataContext.Instance, "Colors").Dictionary);
            Assert.Equal(new[] { "S", "M" }, MetaField.Load(MetaDataContext.Instance, "Sizes").Dictionary);
            Assert.NotNull(MetaClass.Load(MetaDataContext.Instance, "DefaultMetadataClass").MetaFields["Sizes"]);
        }

        [Fact]
        public void CatalogAndNodeBuilders_SaveRowsUnderTheirParents()
        {
            // Unlike CatalogTestHelper.CreateCatalog, every language given here, sv and de, is
            // stored as a catalog language row.
            var catalog = new CatalogBuilder().CreateCatalog("B", 2, languages: new[] { "sv", "de" });
            Assert.Equal("B", Catalog.GetCatalogDto().Catalog.Single(c => c.CatalogId == catalog.CatalogId).Name);
            Assert.Equal(new[] { "sv", "de" }, Catalog.GetCatalogDto().Catalog.Single(c => c.CatalogId == catalog.CatalogId).GetCatalogLanguageRows().Select(l => l.LanguageCode));

            // Without a parent, the node goes under the default node and its SEO URI is its code.
            // Meta fields set on it are stored in class CatalogNodeEx. The child passes an
            // explicit parent node and catalog.
            var node = new NodeBuilder().CreateNode("NB").SetMetaFields(new Dictionary<string, object> { { "Size", "L" } });
            var child = new NodeBuilder().CreateNode("NC", parentNodeId: node.NodeId, catalogId: catalog.CatalogId);
            Assert.Equal((CatalogTestHelper.DefaultCatalogNodeId, "NB"), (node.Node.CatalogNode.Single().ParentNodeId, node.Node.CatalogItemSeo.Single().Uri));
            Assert.Equal(node.NodeId, Catalog.GetCatalogNodeDto(child.NodeId).CatalogNode.Single().ParentNodeId);
            Assert.Equal(child.NodeId, Catalog.GetCatalogNodeDto(child.NodeId).CatalogItemSeo.Single().CatalogNodeId);
            Assert.Equal(new object[] { "L" }, MetaValue("CatalogNodeEx", node.NodeId, "Size"));
        }

        [Fact]
        public void EntryBuilder_SavesEntriesPricesInventoryRelationsAssetsAndMetaFields()
        {
            var product = new EntryBuilder().CreateProduct("EP", "Product");
            // The chain stores a USD price, 5 units of inventory, a ProductVariation relation to
            // the product, an asset and a Swedish Color value, all read back below.
            var builder = new EntryBuilder().CreateVariation("EV", nodeId: CatalogTestHelper.DefaultCatalogNodeId)
                .AddPrice(10, Currency.USD)
                .AddInventory(5)
                .AddParentEntryRelation(product.EntryId, "ProductVariation")
                .AddItemAsset("asset")
                .SetMetaFields(new Dictionary<string, object> { { "Color", "blå" } }, "sv");

            var stored = Catalog.GetCatalogEntryDto("EV", null);
            // Builder entries use their code as the SEO URI, unlike the helper's fixed URL, and
            // the product gets no Variation row.
            Assert.Equal((builder.EntryId, "EV"), (stored.Variation.Single().CatalogEntryId, stored.CatalogItemSeo.Single().Uri));
            Assert.Equal("asset", stored.CatalogItemAsset.Single().AssetKey);
            Assert.Empty(Catalog.GetCatalogEntryDto("EP", null).Variation);
            // The price is read for the default market at the current time, and the inventory from
            // the default warehouse.
            var price = ServiceLocator.Current.GetInstance<IPriceService>().GetDefaultPrice(MarketId.Default, DateTime.UtcNow, new CatalogKey("EV"), Currency.USD);
            Assert.Equal(10, price.UnitPrice.Amount);
            Assert.Equal(5, ServiceLocator.Current.GetInstance<IInventoryService>().Get("EV", "default").PurchaseAvailableQuantity);
            var link = Converter.GetContentLink(builder.EntryId, CatalogContentType.CatalogEntry, 0);
            Assert.Equal(Converter.GetContentLink(product.EntryId, CatalogContentType.CatalogEntry, 0), ServiceLocator.Current.GetInstance<IRelationRepository>().GetParents<EntryRelation>(link).Single().Parent);
            // The Swedish value is read back by passing the sv language.
            Assert.Equal(new object[] { "blå" }, MetaValue("DefaultMetadataClass", builder.EntryId, "Color", "sv"));
        }

        [Fact]
        public void AssociationBuilder_AssociatesEachId()
        {
            // Each associated ID, 11 and 12, gets its own row in the order given, and every row
            // carries the association's generated positive ID.
            var association = new AssociationBuilder().CreateAssociation(CatalogTestHelper.DefaultVariationId, "Accessories", 11, 12);
            Assert.True(association.CatalogAssociationId > 0);
            Assert.Equal(new[] { 11, 12 }, association.Association.CatalogEntryAssociation.Select(a => a.CatalogEntryId));
            Assert.All(association.Association.CatalogEntryAssociation, a => Assert.Equal(association.CatalogAssociationId, a.CatalogAssociationId));
        }

        [Fact]
        public void CatalogStructure_CreatesNestedCatalogContentInOrder()
        {
            var customized = new List<string>();
            // The root level creates one catalog with one entry carrying Swedish meta values, then
            // two nodes with one entry each. Only the nested level has customizations, so they run
            // four times: two nodes and two entries.
            var links = new CatalogStructure
            {
                EntryCount = 1,
                Languages = new[] { "sv" },
                EntryMetaValueFactory = language => new Dictionary<string, object> { { "Language", language } },
                Nodes = new[] { new CatalogStructure { Count = 2, EntryCount = 1, Customization = n => customized.Add(n.Node.CatalogNode[0].Code), EntryCustomization = e => customized.Add(e.EntryRow.Code) } }
            }.Create();

            // Links come back depth first: the catalog, its entry, then each node followed by its
            // entry.
            var types = new[] { CatalogContentType.Catalog, CatalogContentType.CatalogEntry, CatalogContentType.CatalogNode, CatalogContentType.CatalogEntry, CatalogContentType.CatalogNode, CatalogContentType.CatalogEntry };
            Assert.Equal(types, links.Select(Converter.GetContentType));
            Assert.Equal(4, customized.Count);
            // The link ID masked with 0xFFFFFFF is the catalog object ID that Content and
            // MetaValue take.
            var entryId = links[1].ID & 0xFFFFFFF;
            Assert.Equal(new object[] { "sv" }, MetaValue("DefaultMetadataClass", entryId, "Language", "sv"));
            // The catalog's own entry sits directly under the catalog, and each node's entry sits
            // under that node.
            Assert.Equal(links[0], Content<IContent>(entryId, CatalogContentType.CatalogEntry).ParentLink);
            Assert.Equal(links[2], Content<IContent>(links[3].ID & 0xFFFFFFF, CatalogContentType.CatalogEntry).ParentLink);

            // Given a node ID, the default structure creates one node under that node, inside the
            // root catalog.
            var nodeLinks = new CatalogStructure().Create(CatalogTestHelper.DefaultCatalogNodeId);
            var node = Catalog.GetCatalogNodeDto(nodeLinks.Single().ID & 0xFFFFFFF).CatalogNode.Single();
            Assert.Equal((CatalogTestHelper.RootCatalogId, CatalogTestHelper.DefaultCatalogNodeId), (node.CatalogId, node.ParentNodeId));

            // Count at the top level creates two catalogs, each followed by its entry and node.
            // Items made for the second catalog have it as their parent.
            var catalogs = new CatalogStructure { Count = 2, EntryCount = 1, Nodes = new[] { new CatalogStructure() } }.Create();
            Assert.Equal(new[] { CatalogContentType.Catalog, CatalogContentType.CatalogEntry, CatalogContentType.CatalogNode, CatalogContentType.Catalog, CatalogContentType.CatalogEntry, CatalogContentType.CatalogNode }, catalogs.Select(Converter.GetContentType));
            Assert.Equal(catalogs[3], Content<IContent>(catalogs[4].ID & 0xFFFFFFF, CatalogContentType.CatalogEntry).ParentLink);
            Assert.Equal(catalogs[3], Content<IContent>(catalogs[5].ID & 0xFFFFFFF, CatalogContentType.CatalogNode).ParentLink);
        }

        [Fact]
        public void ContentBuilder_SavesContentWithPublishDates()
        {
            // Content saved without an explicit StartPublish gets one more than six days in the
            // past, for both the draft and the published content. A StartPublish set in the
            // callback is kept. The published content, built with a null callback, is named with a
            // GUID string.
            var builder = ServiceLocator.Current.GetInstance<ContentBuilder>();
            var parent = Converter.GetContentLink(CatalogTestHelper.DefaultCatalogNodeId, CatalogContentType.CatalogNode, 0);
            var draft = builder.CreateAndSaveContent<EntryContentBase>(parent, c => c.Code = "DRAFT");
            var published = builder.CreateAndSaveContent<EntryContentBase>(parent, CultureInfo.GetCultureInfo("sv"), null, SaveAction.Publish);
            var kept = builder.CreateAndSaveContent<NodeContent>(parent, c => c.StartPublish = new DateTime(2020, 1, 1), SaveAction.Publish);

            Assert.Equal("DRAFT", draft.Code);
            Assert.True(draft.StartPublish < DateTime.UtcNow.AddDays(-6) && published.StartPublish < DateTime.UtcNow.AddDays(-6));
            Assert.Equal(new DateTime(2020, 1, 1), kept.StartPublish);
            Assert.Equal(parent, published.ParentLink);
            Assert.True(Guid.TryParse(published.Name, out _));
        }

        [Fact]
        public void ScanningReferenceConverter_FindsCodesBelowTheRoot()
        {
            var contents = ServiceLocator.Current.GetInstance<IContentRepository>();
            var root = Converter.GetContentLink(CatalogTestHelper.RootCatalogId, CatalogContentType.Catalog, 0);
            var saved = ServiceLocator.Current.GetInstance<ContentBuilder>().CreateAndSaveContent<EntryContentBase>(root, c => c.Code = "SAVED");
            // The converter finds content by code anywhere below the root, both the default node
            // and content saved directly under the root.
            var converter = new ScanningReferenceConverter(contents, root);
            var node = Converter.GetContentLink(CatalogTestHelper.DefaultCatalogNodeId, CatalogContentType.CatalogNode, 0);

            Assert.Equal(saved.ContentLink, converter.GetContentLink("SAVED"));
            Assert.Equal(node, converter.GetContentLink("TESTCATALOGTNODE"));
            // Unknown codes such as x are left out, a content type filter keeps only content of
            // that type, and null codes give an empty result.
            Assert.Equal(new[] { "SAVED", "TESTCATALOGTNODE" }, converter.GetContentLinks(new[] { "x", "SAVED", "TESTCATALOGTNODE" }).Keys.OrderBy(k => k));
            Assert.Equal(new[] { "TESTCATALOGTNODE" }, converter.GetContentLinks(new[] { "SAVED", "TESTCATALOGTNODE" }, CatalogContentType.CatalogNode).Keys);
            Assert.Empty(converter.GetContentLinks(null, CatalogContentType.Catalog));
            Assert.Equal("TESTCATALOGTNODE", converter.GetCode(node));
            Assert.Equal("SAVED", converter.GetCode(saved.ContentLink));
            Assert.Null(converter.GetContentLink("missing"));
            // The root itself and a reference to no content both have no code.
            Assert.Null(converter.GetCode(root));
            Assert.Null(converter.GetCode(new ContentReference(999)));
        }

        [Fact]
        public void InMemoryRelationRepository_KeepsOneRelationPerMatch()
        {
            var repository = new InMemoryRelationRepository();
            // c has work ID 5, yet lookups by ID 3 and by ID 1 with work ID 9 still match, so work
            // IDs are ignored when references are compared.
            ContentReference a = new ContentReference(1), b = new ContentReference(2), c = new ContentReference(3, 5);
            var first = new EntryRelation { Parent = a, Child = b, GroupName = "g" };
            var replacement = new EntryRelation { Parent = a, Child = b, GroupName = "g" };
            var node = new NodeRelation { Parent = c, Child = b, TargetCatalog = a };
            // first and replacement share parent, child and group, so replacement takes the place
            // of first; the other two relations are added alongside it.
            repository.UpdateRelations(new Relation[] { first, node, replacement, new EntryRelation { Parent = a, Child = c, GroupName = "h" } });

            Assert.Equal(new[] { replacement.Child, c }, repository.GetChildren<EntryRelation>(new ContentReference(1, 9)).Select(r => r.Child));
            Assert.Same(node, repository.GetChildren<NodeRelation>(new ContentReference(3)).Single());
            // b has two parents: the entry relation from a and the node relation from c.
            Assert.Equal(2, repository.GetParents<Relation>(b).Count());
            // Removal matches by value. The equal new node relation removes node, while group
            // other matches nothing, which leaves replacement.
            repository.RemoveRelations(new Relation[] { new NodeRelation { Parent = c, Child = b, TargetCatalog = a }, new EntryRelation { Parent = a, Child = b, GroupName = "other" } });
            Assert.Same(replacement, repository.GetParents<Relation>(b).Single());
            Assert.Throws<NotSupportedException>(() => repository.SetNodeParent(a, b));
        }

        [Fact]
        public void ChangeListeners_HearTheCatalogsChangesOnlyWhenEnabled()
        {
            // The listeners come from the registered string change processors. Enable is static,
            // so it is switched off again at the end of the test.
            var listeners = ServiceLocator.Current.GetServices<IChangeProcessor<string>>().SelectMany(p => p.Listeners).ToList();
            var entryListener = listeners.OfType<CatalogEntryChangeListener>().Single();
            var associationListener = listeners.OfType<CatalogAssociationChangeListener>().Single();
            var calls = 0;
            entryListener.OnNotifyChange = associationListener.OnNotifyChange = () => calls++;
            // While the listeners are disabled, creating a variation and an association triggers
            // no callback and records no change.
            CatalogEntryChangeListener.Enable = CatalogAssociationChangeListener.Enable = false;
            new AssociationBuilder().CreateAssociation(new EntryBuilder().CreateVariation("QUIET").EntryId, "Quiet");
            Assert.Equal(0, calls);
            Assert.Empty(associationListener.NotifiedChanges);

            CatalogEntryChangeListener.Enable = CatalogAssociationChangeListener.Enable = true;
            // Once enabled, creating HEARD fires one callback and records a change whose before
            // content is null.
            var variation = new EntryBuilder().CreateVariation("HEARD");
            Assert.Equal(1, calls);
            associationListener.OnNotifyChange = () => calls++;
            // The association fires one more callback and records a change whose before content is
            // HEARD.
            new AssociationBuilder().CreateAssociation(variation.EntryId, "Accessories", CatalogTestHelper.DefaultVariationId);
            Assert.Equal(2, calls);
            var (before, after) = associationListener.NotifiedChanges[0];
            Assert.Equal((null, "HEARD"), (before.EntryContent, ((EntryContentBase)after.EntryContent).Code));
            Assert.Equal("HEARD", ((EntryContentBase)associationListener.NotifiedChanges[1].Item1.EntryContent).Code);

            entryListener.OnNotifyChange = () => calls++;
            // Deleting the entry fires the third callback and records a change whose after side
            // has a null Change.
            CatalogTestHelper.DeleteEntry(variation.EntryId);
            Assert.Equal(3, calls);
            Assert.Null(associationListener.NotifiedChanges.Last().Item2.Change);
            CatalogEntryChangeListener.Enable = CatalogAssociationChangeListener.Enable = false;
        }

        [Fact]
        public void CatalogDataHelper_CreatesCommandForCommerceDatabase()
        {
            // The command uses the connection string passed to InitializationEngine.Start in the
            // constructor.
            Assert.Equal("Data Source=commerce", CatalogDataHelper.CreateDataCommand().ConnectionString);
        }

        [Fact]
        public void DefaultObjects_CreateCatalogValuesAndRows()
        {
            var key = new CatalogKey("code");
            // Without a market, the price uses the default market and USD. With the EU market it
            // takes EUR, unless a currency is passed.
            var price = DefaultObjects.CreatePriceValue(key, 5);
            Assert.Equal((MarketId.Default, Currency.USD, 5m), (price.MarketId, price.UnitPrice.Currency, price.UnitPrice.Amount));
            var detail = DefaultObjects.CreatePriceDetailValue(key, 6, CatalogTestHelper.EuMarket, validFrom: new DateTime(2020, 1, 1));
            Assert.Equal((new MarketId("EU"), Currency.EUR, new DateTime(2020, 1, 1)), (detail.MarketId, detail.UnitPrice.Currency, detail.ValidFrom));
            Assert.Equal(Currency.USD, DefaultObjects.CreatePriceDetailValue(key, 6, CatalogTestHelper.EuMarket, Currency.USD).UnitPrice.Currency);
            // The three quantities map in order to purchase, preorder and backorder availability,
            // in warehouse default.
            var inventory = DefaultObjects.CreateInventory("code", 3, 2, 1);
            Assert.Equal((3m, 2m, 1m, "default"), (inventory.PurchaseAvailableQuantity, inventory.PreorderAvailableQuantity, inventory.BackorderAvailableQuantity, inventory.WarehouseCode));

            // The entry row goes into the root catalog with the DefaultMetadataClass ID. Node rows
            // default to the default node as parent, and relation rows to group default.
            var entry = DefaultObjects.CreateEntryRow("code");
            Assert.Equal((CatalogTestHelper.RootCatalogId, "code", MetaClass.Load(MetaDataContext.Instance, "DefaultMetadataClass").Id), (entry.CatalogId, entry.Name, entry.MetaClassId));
            Assert.Equal(CatalogTestHelper.DefaultCatalogNodeId, DefaultObjects.CreateNodeRow("n", "n").ParentNodeId);
            Assert.Equal("default", DefaultObjects.CreateEntryRelationRow(1, 2, "r").GroupName);
            Assert.True(DefaultObjects.CreateCatalogDto().Catalog.Single().IsActive);
            Assert.Equal("tax", DefaultObjects.CreateTaxCategory("tax").Name);
            // The display name and other values come back as arrays. A meta class that cannot be
            // loaded throws a plain Exception with this message, from CreateNodeRow as well.
            var metaObject = DefaultObjects.CreateMetaObject("CatalogNodeEx", 1, "shown", metaObjectValues: new Dictionary<string, object> { { "Many", new object[] { 1, 2 } } });
            Assert.Equal(new object[] { "shown" }, metaObject["DisplayName"]);
            Assert.Equal(new object[] { 1, 2 }, metaObject["Many"]);
            Assert.Equal("Metaclass Missing could not be loaded", Assert.Throws<Exception>(() => DefaultObjects.CreateMetaObject("Missing", 1, "x")).Message);
            Assert.Equal("Metaclass Missing could not be loaded", Assert.Throws<Exception>(() => DefaultObjects.CreateNodeRow("n", "n", metaClassName: "Missing")).Message);
        }
    }
}
