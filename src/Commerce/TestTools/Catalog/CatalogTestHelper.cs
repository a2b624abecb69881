using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using Mediachase.Commerce.Catalog.Managers;
using Mediachase.Commerce.Markets;
using Mediachase.Data.Provider;
using Mediachase.MetaDataPlus;
using Mediachase.MetaDataPlus.Configurator;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class CatalogTestHelper
    {
        public const string DefaultMetaDataClassName = "DefaultMetadataClass";
        private static int _highestCatalogOrder = 0;

        public static IMarket UsMarket { get; set; }
        public static IMarket EuMarket { get; set; }
        public static IMarket DefaultMarket { get; set; }

        public static int RootCatalogId { get; private set; }

        public static int DefaultCatalogNodeId { get; private set; }

        public static int DefaultVariationId { get; private set; }

        public static CatalogEntryDto DefaultVariationDto { get; private set; }

        public static string DefaultVariationCode = "DEFAULTTESTVARIATION";

        public static void Initialize()
        {
            UsMarket = CreateMarket("US", "United States", "en", Currency.USD);
            EuMarket = CreateMarket("EU", "European Union", "en", Currency.EUR);
            DefaultMarket = CreateMarket("DEFAULT", "Default", "en", Currency.USD);
            RootCatalogId = CreateRootCatalog();
            DefaultCatalogNodeId = CreateDefaultCatalogNode();
            DefaultVariationId = CreateDefaultVariation();
            DefaultVariationDto = CatalogContext.Current.GetCatalogEntryDto(DefaultVariationCode,
                new CatalogEntryResponseGroup(CatalogEntryResponseGroup.ResponseGroup.CatalogEntryFull));
        }

        public static CatalogEntryDto CreateVariationEntry(
            string code = "VARIATIONCODE",
            string seoUri = "VARIATION-SEO-FRIENDLY-URL.aspx",
            bool active = true,
            string name = "VARIATIONNAME",
            int? catalogId = null,
            int? catalogNodeId = null,
            string metaClassName = null,
            IDictionary<string, object> metaObjectValues = null,
            string displayName = "VARIATION DISPLAY NAME")
        {
            return CreateEntry(
                code,
                seoUri,
                active,
                name,
                catalogId,
                catalogNodeId,
                metaClassName,
                metaObjectValues,
                displayName,
                "Variation");
        }

        public static CatalogEntryDto CreateProductEntry(
            string code = "PRODUCTCODE",
            string seoUri = "PRODUCT-SEO-FRIENDLY-URL.aspx",
            bool active = true,
            string name = "PRODUCTNAME",
            int? catalogId = null,
            int? catalogNodeId = null,
            string metaClassName = null,
            IDictionary<string, object> metaObjectValues = null,
            string displayName = "PRODUCT DISPLAY NAME")
        {
            return CreateEntry(
                code,
                seoUri,
                active,
                name,
                catalogId,
                catalogNodeId,
                metaClassName,
                metaObjectValues,
                displayName,
                "Product");
        }

        private static CatalogEntryDto CreateEntry(
            string code,
            string seoUri,
            bool active,
            string name,
            int? catalogId,
            int? catalogNodeId,
            string metaClassName,
            IDictionary<string, object> metaObjectValues,
            string displayName,
            string productType)
        {
            string[] allowedtypes = { "Variation", "Product", "Package", "Bundle", "DynamicPackage" };
            if (!allowedtypes.Contains(productType))
            {
                throw new ArgumentException("productType has to be one of: " + string.Join(", ", allowedtypes) + ".",
                    "productType");
            }

            var entryDto = CatalogContext.Current.GetCatalogEntryDto(code,
                new CatalogEntryResponseGroup(CatalogEntryResponseGroup.ResponseGroup.ProductMedium));
            if (entryDto.CatalogEntry.Count == 0)
            {
                entryDto.CatalogEntry.ImportRow(DefaultObjects.CreateEntryRow(code, name, catalogId, productType,
                    metaClassName ?? DefaultMetaDataClassName, active));

                if (productType == "Variation" || productType == "Package")
                {
                    entryDto.Variation.ImportRow(DefaultObjects.CreateVariationRow(
                        entryDto.CatalogEntry.First().CatalogEntryId));
                }

                entryDto.CatalogItemSeo.ImportRow(DefaultObjects.CreateEntryItemSeoRow(
                    entryDto.CatalogEntry.First().CatalogEntryId,
                    seoUri));

                using (var scope = new TransactionScope())
                {
                    CatalogContext.Current.SaveCatalogEntry(entryDto);

                    var metaObject = DefaultObjects.CreateMetaObject(metaClassName ?? DefaultMetaDataClassName,
                        entryDto.CatalogEntry.First().CatalogEntryId, displayName, "Testing Description", "en",
                        metaObjectValues);
                    metaObject.AcceptChanges(CatalogContext.MetaDataContext); // Strangely this should not be saved...							

                    CatalogContext.Current.SaveCatalogEntry(entryDto);

                    scope.Complete();
                }

                catalogNodeId = catalogNodeId ?? DefaultCatalogNodeId;
                if (catalogNodeId > 0)
                {
                    var relation = new CatalogRelationDto();

                    relation.NodeEntryRelation.ImportRow(DefaultObjects.CreateNodeEntryRelationRow(
                        entryDto.CatalogEntry.First().CatalogEntryId,
                        catalogNodeId.Value,
                        catalogId, 0, false));

                    CatalogContext.Current.SaveCatalogRelationDto(relation);
                }
            }

            return entryDto;
        }

        public static CatalogNodeDto CreateNode(
            string code = "NODECODE",
            bool active = true,
            string name = "NODENAME",
            int? parentNodeId = null,
            string seoUri = "",
            IDictionary<string, object> metaObjectValues = null,
            string metaClassName = "CatalogNodeEx",
            int? catalogId = null)
        {
            var nodeDto = CatalogContext.Current.GetCatalogNodeDto(code,
                new CatalogNodeResponseGroup(CatalogNodeResponseGroup.ResponseGroup.Full));
            if (nodeDto.CatalogNode.Count == 0)
            {
                nodeDto.CatalogNode.ImportRow(DefaultObjects.CreateNodeRow(code, name, catalogId ?? RootCatalogId,
                    parentNodeId, metaClassName, active));
                nodeDto.CatalogItemSeo.ImportRow(DefaultObjects.CreateNodeItemSeoRow(
                    nodeDto.CatalogNode.First().CatalogNodeId,
                    seoUri));

                using (var scope = new TransactionScope())
                {
                    CatalogContext.Current.SaveCatalogNode(nodeDto);

                    var metaObject = DefaultObjects.CreateMetaObject(metaClassName,
                        nodeDto.CatalogNode.First().CatalogNodeId,
                        name, "Testing Description", "en", metaObjectValues);

                    metaObject.AcceptChanges(CatalogContext.MetaDataContext);

                    scope.Complete();
                }
            }

            return nodeDto;
        }

        public static void DeleteEntry(int entryId, bool recursive = true)
        {
            CatalogContext.Current.DeleteCatalogEntry(entryId, recursive);
        }

        public static void DeleteNode(int nodeId)
        {
            CatalogContext.Current.DeleteCatalogNode(nodeId);
        }

        public static int CreateCatalog(string catalogName)
        {
            return CreateCatalog(catalogName, true);
        }

        public static int CreateCatalog(string catalogName, bool isActive)
        {
            return CreateCatalog(catalogName, isActive, new[] {"en", "sv"});
        }

        public static int CreateCatalog(string catalogName, bool isActive, string[] availableLanguages)
        {
            CatalogDto catalogDto = new CatalogDto();
            string defaultLanguage = availableLanguages.Any() ? availableLanguages.First() : "en";
            catalogDto.Catalog.ImportRow(DefaultObjects.CreateCatalogRow(catalogName, ++_highestCatalogOrder, "eur",
                "kgs", defaultLanguage, "cm"));

            foreach (string lang in availableLanguages.Where(lang => !lang.Equals(defaultLanguage)))
            {
                catalogDto.CatalogLanguage.ImportRow(
                    DefaultObjects.CreateCatalogLanguageRow(catalogDto.Catalog.First().CatalogId, lang));
            }

            catalogDto.Catalog[0].IsActive = isActive;
            CatalogContext.Current.SaveCatalog(catalogDto);

            return catalogDto.Catalog.First().CatalogId;
        }

        /// <summary>
        /// Creates a new MetaField in the system. 
        /// </summary>
        /// <param name="name">Name of the field</param>
        /// <param name="dataType">The fields data type</param>
        /// <param name="multiLanguageValue">Is this a language specific field?</param>
        /// <param name="allowNulls">Allow the value to be null?</param>
        /// <param name="allowSearch">Allow the field value(s) to be searchable in the MetaDataPlus tables</param>
        /// <param name="isEncrypted">Should this field be encrypted?</param>
        /// <param name="friendlyName">What is the friendly name of the field?</param>
        /// <param name="description">What is the description for the field?</param>
        /// <param name="length">What is the length for this field. When zero, this will be ignored on creation and use defaults</param>
        /// <param name="metaNamespace">What is the namespace for this metafield?</param>
        /// <param name="context">What is the MetaDataContext this field should be created in? If null this is based of singleton instance value.</param>
        /// <returns>Newly created MetaField</returns>
        public static MetaField CreateMetaField(string name, MetaDataType dataType, bool multiLanguageValue = true, bool allowNulls = true,
            bool allowSearch = true, bool isEncrypted = false, string friendlyName = null, string description = null,
            int length = 0, string metaNamespace = "Mediachase.Commerce.Catalog", MetaDataContext context = null)
        {
            friendlyName = friendlyName ?? name;
            description = description ?? friendlyName;
            context = context ?? MetaDataContext.Instance;

            return MetaField.Create(context, metaNamespace, name, friendlyName, description, dataType, length, allowNulls, multiLanguageValue, allowSearch, isEncrypted);
        }

        /// <summary>
        /// Creates a new enum based meta field in the system.
        ///
        /// Based on https://stackoverflow.com/questions/14170079/can-we-have-metafield-as-enum-in-metadataplus/14175069#14175069
        /// </summary>
        /// <param name="name">Name of the field</param>
        /// <param name="multiValue">Can the field have multiple values?</param>
        /// <param name="values">Values to add to the enum.</param>
        /// <param name="multiLanguageValue">Is this a language specific field?</param>
        /// <param name="allowNulls">Allow the value to be null?</param>
        /// <param name="allowSearch">Allow the field value(s) to be searchable in the MetaDataPlus tables</param>
        /// <param name="isEncrypted">Should this field be encrypted?</param>
        /// <param name="friendlyName">What is the friendly name of the field?</param>
        /// <param name="description">What is the description for the field?</param>
        /// <param name="length">What is the length for this field. When zero, this will be ignored on creation and use defaults</param>
        /// <param name="metaNamespace">What is the namespace for this metafield?</param>
        /// <param name="context">What is the MetaDataContext this field should be created in? If null this is based of singleton instance value.</param>
        /// <returns>Newly created MetaField</returns>
        public static MetaField CreateEnumMetaField(string name, bool multiValue, IEnumerable<string> values, bool multiLanguageValue = true, bool allowNulls = true,
            bool allowSearch = true, bool isEncrypted = false, string friendlyName = null, string description = null,
            int length = 0, string metaNamespace = "Mediachase.Commerce.Catalog", MetaDataContext context = null)
        {
            var dataType = multiValue ? MetaDataType.EnumMultiValue : MetaDataType.EnumSingleValue;

            var metaField = CreateMetaField(name, dataType, multiLanguageValue, allowNulls, allowSearch, isEncrypted, friendlyName, description, length, metaNamespace, context);

            if (values != null)
            {
                AddValuesToDictionaryMetaField(metaField.Name, values, context);
            }

            return metaField;
        }

        /// <summary>
        /// Create a new dictionary meta field and populate if values are provided
        /// </summary>
        public static MetaField CreateDictionaryMetaField(string name, bool multiValue, IEnumerable<string> values, bool multiLanguageValue = true, bool allowNulls = true,
            bool allowSearch = true, bool isEncrypted = false, string friendlyName = null, string description = null,
            int length = 0, string metaNamespace = "Mediachase.Commerce.Catalog", MetaDataContext context = null)
        {
            var dataType = multiValue ? MetaDataType.DictionaryMultiValue : MetaDataType.DictionarySingleValue;

            var metaField = CreateMetaField(name, dataType, multiLanguageValue, allowNulls, allowSearch, isEncrypted, friendlyName, description, length, metaNamespace, context);

            if (values != null)
            {
                AddValuesToDictionaryMetaField(metaField.Name, values, context);
            }

            return metaField;
        }

        /// <summary>
        /// Adds values to an existing dictionary MetaField.
        /// </summary>
        /// <param name="metaFieldName">Name of the metafield to modify. Must have valid the valid MetaDataType.</param>
        /// <param name="values">Values to add to the metafields dictionary.</param>
        /// <param name="context">The MetaDataContext the field is in. If null this is based of singleton instance value.</param>
        public static void AddValuesToDictionaryMetaField(string metaFieldName, IEnumerable<string> values, MetaDataContext context = null)
        {
            var metaField = MetaField.Load(context ?? MetaDataContext.Instance, metaFieldName);

            foreach (var value in values)
            {
                metaField.Dictionary.Add(value);
            }
        }

        /// <summary>
        /// Adds a specfied field to a specfied meta class
        /// </summary>
        /// <param name="metaClassName">The name of the metaclass to add to.</param>
        /// <param name="metaFieldName">The name of the metafield to add</param>
        public static void AddMetaFieldToMetaClass(string metaClassName, string metaFieldName)
        {
            var metaClass = MetaClass.Load(MetaDataContext.Instance, metaClassName);
            var metaField = MetaField.Load(MetaDataContext.Instance, metaFieldName);
            metaClass.AddField(metaField);
        }

        private static IMarket CreateMarket(string marketId, string marketName, string language, Currency currency)
        {
            IMarketService marketService = ServiceLocator.Current.GetInstance<IMarketService>();

            MarketId id = new MarketId(marketId);
            IMarket market = marketService.GetMarket(id);
            if (market == null)
            {
                marketService.CreateMarket(new MarketImpl(id)
                {
                    DefaultCurrency = currency,
                    DefaultLanguage = new CultureInfo(language),
                    MarketName = marketName,
                    MarketDescription = string.Empty
                });
                market = marketService.GetMarket(id);
            }

            return market;
        }

        private static int CreateDefaultVariation()
        {
            var variationEntry = CreateVariationEntry(DefaultVariationCode);

            return variationEntry.CatalogEntry[0].CatalogEntryId;
        }

        private static int CreateDefaultCatalogNode()
        {
            const string code = "TESTCATALOGTNODE";
            var name = "TEST CATALOG NODE";
            var parentNodeId = 0;
            const string uri = "";

            var nodeDto = CreateNode(code, parentNodeId: parentNodeId, seoUri: uri, name: name);

            return nodeDto.CatalogNode[0].CatalogNodeId;
        }

        private static int CreateRootCatalog()
        {
            var catalogDto = CatalogContext.Current.GetCatalogDto();
            var existingCatalog = catalogDto.Catalog.FirstOrDefault(c => c.Name.Equals("TESTROOTCATALOG"));
            if (existingCatalog == null)
            {
                return CreateCatalog("TESTROOTCATALOG");
            }
            return existingCatalog.CatalogId;
        }
    }
}
