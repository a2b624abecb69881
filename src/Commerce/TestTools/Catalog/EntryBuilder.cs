/*
 * Builds catalog entries for tests through the catalog system taken from the service locator, then
 * attaches prices, inventory, relations, assets and meta fields to them. CreateVariation or
 * CreateProduct must run first. Each replaces Entry with a new DTO that holds one entry row and
 * one SEO row, saves it and links it to a node. Every later method reads the first entry row of
 * that DTO. Each method returns the builder so calls chain, and a second create call makes later
 * additions apply to the newer entry.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using Mediachase.Commerce.Pricing;
using Mediachase.Commerce.InventoryService;

namespace EPiServer.Commerce.TestTools.Catalog
{
    /// <summary>
    /// Holds the DTO of the most recently created entry, which every add and set method reads.
    /// </summary>
    public class EntryBuilder
    {
        private readonly ICatalogSystem _catalogSystem;
        private readonly IPriceDetailService _priceDetailService;
        private readonly IInventoryService _inventoryService;

        public EntryBuilder()
        {
            _catalogSystem = ServiceLocator.Current.GetInstance<ICatalogSystem>();
            _inventoryService = ServiceLocator.Current.GetInstance<IInventoryService>();
            _priceDetailService = ServiceLocator.Current.GetInstance<IPriceDetailService>();
        }

        public CatalogEntryDto Entry { get; private set; }

        /// <summary>
        /// Returns 0 when the DTO has no entry rows. Before any create call Entry is null, so this
        /// and EntryRow throw.
        /// </summary>
        public int EntryId => Entry.CatalogEntry.Count <= 0 ? 0 : Entry.CatalogEntry.First().CatalogEntryId;

        public CatalogEntryDto.CatalogEntryRow EntryRow => Entry.CatalogEntry.Count <= 0 ? null : Entry.CatalogEntry.First();

        public EntryBuilder CreateVariation(
            string code,
            string name = null,
            int? nodeId = null,
            int? catalogId = null,
            bool isActive = true,
            string uri = null,
            string uriSegment = null,
            string seoLanguageCode = null)
        {
            // Variations fall back to the code as their name, while CreateProduct passes the name
            // through unchanged, even if it is null.
            SaveEntry("Variation", code, name ?? code, nodeId, catalogId, isActive, uri, uriSegment, seoLanguageCode);
            // The variation row is added after SaveEntry has saved the entry, using the id read
            // from the DTO at that point, and the DTO is then saved a second time.
            Entry.Variation.ImportRow(DefaultObjects.CreateVariationRow(Entry.CatalogEntry[0].CatalogEntryId));
            _catalogSystem.SaveCatalogEntry(Entry);

            return this;
        }

        public EntryBuilder CreateProduct(
            string code,
            string name,
            int? nodeId = null,
            int? catalogId = null,
            bool isActive = true,
            string uri = null,
            string uriSegment = null,
            string seoLanguageCode = null)
        {
            SaveEntry("Product", code, name, nodeId, catalogId, isActive, uri, uriSegment, seoLanguageCode);

            return this;
        }

        public EntryBuilder AddPrice(decimal price, Currency currency)
        {
            // The price is always saved for the default market, keyed by the first entry row.
            _priceDetailService.Save(DefaultObjects.CreatePriceDetailValue(new CatalogKey(Entry.CatalogEntry.First()), price,
                new Mediachase.Commerce.Markets.MarketImpl(MarketId.Default), currency));
            return this;
        }

        public EntryBuilder AddInventory(decimal quantity, decimal preorderQuantity = 0, decimal backorderQuantity = 0)
        {
            // Inventory is keyed by the entry code rather than its id. Preorder and backorder
            // quantities default to 0.
            _inventoryService.Save(new List<InventoryRecord>
            {
                DefaultObjects.CreateInventory(
                    Entry.CatalogEntry.First().Code,
                    quantity,
                    preorderQuantity,
                    backorderQuantity)
            });
            return this;
        }

        public EntryBuilder AddParentEntryRelation(int parentEntryId, string relationType)
        {
            var dto = new CatalogRelationDto();
            // This entry is the child and parentEntryId the parent. If the DTO had no rows,
            // EntryId would supply 0.
            dto.CatalogEntryRelation.ImportRow(DefaultObjects.CreateEntryRelationRow(
                parentEntryId,
                EntryId,
                relationType));
            _catalogSystem.SaveCatalogRelationDto(dto);
            return this;
        }

        public EntryBuilder AddItemAsset(string assetKey, string assetType = "episerver.core.icontentimage")
        {
            // The whole entry DTO is saved again to store the new asset row.
            Entry.CatalogItemAsset.ImportRow(DefaultObjects.CreateEntryItemAssetRow(EntryId, assetKey, assetType));
            _catalogSystem.SaveCatalogEntry(Entry);
            return this;
        }

        private void SaveEntry(
            string entryType,
            string code,
            string name,
            int? nodeId = null,
            int? catalogId = null,
            bool isActive = true,
            string uri = null,
            string uriSegment = null,
            string seoLanguageCode = null)
        {
            // A fresh DTO is created, so any rows from a previous create call are dropped from
            // Entry.
            Entry = new CatalogEntryDto();
            Entry.CatalogEntry.ImportRow(DefaultObjects.CreateEntryRow(code, name, catalogId, entryType, CatalogTestHelper.DefaultMetaDataClassName, isActive));
            // The URI and URI segment default to the code, so CreateVariation("SKU1") gets "SKU1"
            // for both.
            Entry.CatalogItemSeo.ImportRow(DefaultObjects.CreateEntryItemSeoRow(Entry.CatalogEntry[0].CatalogEntryId, uri ?? code, uriSegment ?? code, seoLanguageCode));
            _catalogSystem.SaveCatalogEntry(Entry);
            // The node relation is saved only after the entry itself has been saved.
            SaveRelation(nodeId);
        }

        /// <summary>
        /// The meta object always gets the fixed name and description, plus any values passed in.
        /// </summary>
        public EntryBuilder SetMetaFields(IDictionary<string, object> metaObjectValues = null, string language = null)
        {
            var metaDataContext = CatalogContext.MetaDataContext;
            var metaObject = DefaultObjects.CreateMetaObject(CatalogTestHelper.DefaultMetaDataClassName, Entry.CatalogEntry[0].CatalogEntryId, "NEW CAMERA", "Testing Description", language, metaObjectValues);
            if (language != null)
            {
                // The shared context is cloned so that the language setting does not leak into
                // other users of CatalogContext.MetaDataContext. Thread culture is turned off so
                // the explicit language wins. With a null language the shared context is used as
                // it is.
                metaDataContext = metaDataContext.Clone();
                metaDataContext.UseCurrentThreadCulture = false;
                metaDataContext.Language = language;
            }
            metaObject.AcceptChanges(metaDataContext);
            return this;
        }

        private void SaveRelation(int? nodeId)
        {
            var relationDto = new CatalogRelationDto();
            // With no nodeId the entry goes under the default test node. The catalog id comes from
            // the saved entry row, not from the catalogId argument.
            relationDto.NodeEntryRelation.ImportRow(DefaultObjects.CreateNodeEntryRelationRow(Entry.CatalogEntry[0].CatalogEntryId, nodeId ?? CatalogTestHelper.DefaultCatalogNodeId, Entry.CatalogEntry[0].CatalogId));
            _catalogSystem.SaveCatalogRelationDto(relationDto);
        }
    }
}
