/*
 * Static helpers for integration tests that build prices, inventory records, order addresses,
 * shipments, shipping method datasets, catalog DTO rows, meta objects, warehouses and published
 * marketing content, each filled with fixed test defaults. The catalog row helpers create a row
 * through its typed data table's New...Row method and add it to that table before returning it, so
 * the row is already attached. Where a table parameter exists, a caller can pass the same table to
 * several calls to collect rows in it. Several helpers resolve services through
 * ServiceLocator.Current, and the entry, node and meta object helpers load a meta class from
 * CatalogContext.MetaDataContext and throw when it cannot be found. Most validity windows are set
 * around the current time so the objects are in effect while the test runs.
 */
using EPiServer.Commerce.Marketing;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.TestTools.Catalog;
using EPiServer.Commerce.TestTools.Fakes;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using Mediachase.Commerce.Inventory;
using Mediachase.Commerce.InventoryService;
using Mediachase.Commerce.Markets;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Dto;
using Mediachase.Commerce.Orders.Managers;
using Mediachase.Commerce.Pricing;
using Mediachase.Commerce.Security;
using Mediachase.Commerce.Storage;
using Mediachase.MetaDataPlus;
using Mediachase.MetaDataPlus.Configurator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EPiServer.Commerce.TestTools.IntegrationTests
{
    /// <summary>
    /// This class creates default objects that are frequently used in test cases
    /// </summary>
    public class DefaultObjects
    {
        /// <summary>
        /// Builds a price for all customers with minimum quantity 0, valid from seven days ago
        /// until seven days ahead. The currency is the market's default currency. When market is
        /// null, the current market from ICurrentMarket is used. For example, amount 100 gives
        /// UnitPrice Money(100, market.DefaultCurrency).
        /// </summary>
        public static PriceValue CreatePriceValue(CatalogKey catalogKey, decimal amount = 100, IMarket market = null)
        {
            market = market ?? ServiceLocator.Current.GetInstance<ICurrentMarket>().GetCurrentMarket();
            return new PriceValue
            {
                CatalogKey = catalogKey,
                MarketId = market.MarketId,
                CustomerPricing = CustomerPricing.AllCustomers,
                MinQuantity = 0,
                ValidFrom = DateTime.Now.AddDays(-7),
                ValidUntil = DateTime.Now.AddDays(7),
                UnitPrice = new Money(amount, market.DefaultCurrency)
            };
        }

        /// <summary>
        /// Works like CreatePriceValue, but the currency and the start of the window can be
        /// overridden. ValidUntil is always now plus seven days, so a validFrom later than that
        /// gives a ValidFrom after ValidUntil.
        /// </summary>
        public static PriceDetailValue CreatePriceDetailValue(CatalogKey catalogKey, decimal amount = 100, IMarket market = null, Currency? currency = null, DateTime? validFrom = null)
        {
            market = market ?? ServiceLocator.Current.GetInstance<ICurrentMarket>().GetCurrentMarket();
            // A null currency falls back to the market's default, so currency.Value below always
            // has a value.
            currency = currency ?? market.DefaultCurrency;
            return new PriceDetailValue
            {
                CatalogKey = catalogKey,
                MarketId = market.MarketId,
                CustomerPricing = CustomerPricing.AllCustomers,
                MinQuantity = 0,
                ValidFrom = (validFrom == null) ? DateTime.Now.AddDays(-7) : validFrom.Value,
                ValidUntil = DateTime.Now.AddDays(7),
                UnitPrice = new Money(amount, currency.Value)
            };
        }

        /// <summary>
        /// Builds a tracked record in the warehouse with code "default". The purchase, backorder
        /// and preorder availability times are all seven days in the past, in UTC, so each quantity
        /// is already available. For example, CreateInventory("A", 10) gives 10 purchasable and 0
        /// for preorder and backorder.
        /// </summary>
        public static InventoryRecord CreateInventory(string code, decimal quantity, decimal preorderQuantity = 0, decimal backorderQuantity = 0)
        {
            return new InventoryRecord
            {
                CatalogEntryCode = code,
                WarehouseCode = "default",
                IsTracked = true,
                PurchaseAvailableQuantity = quantity,
                PurchaseAvailableUtc = DateTime.Now.AddDays(-7).ToUniversalTime(),

                BackorderAvailableQuantity = backorderQuantity,
                BackorderAvailableUtc = DateTime.Now.AddDays(-7).ToUniversalTime(),

                ReorderMinQuantity = 0,

                PreorderAvailableUtc = DateTime.Now.AddDays(-7).ToUniversalTime(),
                PreorderAvailableQuantity = preorderQuantity,
            };
        }

        /// <summary>
        /// Fills fixed contact fields and stamps ModifierId with the current principal's contact id
        /// as a string. The Name is the value CreateShipment later uses as ShippingAddressId.
        /// </summary>
        public static OrderAddress CreateOrderAddress(string name = "fake address")
        {
            return new OrderAddress
            {
                Name = name,
                ModifierId = PrincipalInfo.CurrentPrincipal.GetContactId().ToString(),
                Modified = DateTime.Now.ToUniversalTime(),
                City = "Chicago",
                FirstName = "foo",
                LastName = "bar",
                Email = "foo@bar",
                CountryCode = "USA",
                State = "Illinois",
                PostalCode = "60181"
            };
        }

        /// <summary>
        /// Starts from the default address and overwrites city, postal code and country. The region
        /// string goes into both RegionCode and RegionName, while State, the person names and the
        /// email keep their defaults.
        /// </summary>
        public static OrderAddress CreateOrderAddress(string name, string city, string postalCode, string region, string countryCode)
        {
            var address = CreateOrderAddress(name);
            address.City = city;
            address.PostalCode = postalCode;
            address.RegionCode = region;
            address.RegionName = region;
            address.CountryCode = countryCode;
            return address;
        }

        /// <summary>
        /// The order group creates the address through the factory under the given name. Fixed
        /// person and email fields are set here, plus the location fields from the parameters.
        /// State is not set, unlike CreateOrderAddress.
        /// </summary>
        public static IOrderAddress CreateIOrderAddress(IOrderGroup orderGroup,
                                                        IOrderGroupFactory orderGroupFactory,
                                                        string name = "fake address",
                                                        string city = "NewYork",
                                                        string postalCode = "10001",
                                                        string regionName = "NewYork",
                                                        string countryCode = "USA")
        {
            IOrderAddress addr = orderGroup.CreateOrderAddress(orderGroupFactory, name);
            addr.FirstName = "fake";
            addr.LastName = "address";
            addr.Email = "fake@bar.com";
            addr.City = city;
            addr.CountryCode = countryCode;
            addr.RegionName = regionName;
            addr.PostalCode = postalCode;
            return addr;
        }

        /// <summary>
        /// Builds nothing. It reads the shipping methods of the market, or the default market when
        /// market is null, and returns the first one whose Name matches exactly, or null if none
        /// matches. CreateShippingMethods names its rows "ShippingMethod 0" and "ShippingMethod 1".
        /// </summary>
        public static ShippingMethodDto.ShippingMethodRow CreateShippingMethod(string name, IMarket market = null)
        {
            market = market ?? ServiceLocator.Current.GetInstance<IMarketService>().GetMarket(MarketId.Default);
            return ShippingManager.GetShippingMethodsByMarket(market.MarketId.Value, false).ShippingMethod
                                  .FirstOrDefault(m => m.Name == name);
        }

        /// <summary>
        /// Uses FakeShippingGateway as the gateway type.
        /// </summary>
        public static ShippingMethodDto CreateShippingMethods()
        {
            return CreateShippingMethods(typeof(FakeShippingGateway));
        }

        /// <summary>
        /// Builds an in-memory dataset with one shipping option and two shipping methods linked to
        /// it. The option's name and system keyword are the type's simple name, and ClassName holds
        /// its assembly-qualified name. Nothing is persisted here.
        /// </summary>
        public static ShippingMethodDto CreateShippingMethods(Type shippingGatewayType)
        {
            var shippingData = new ShippingMethodDto();
            ShippingMethodDto.ShippingOptionRow optionRow = shippingData.ShippingOption.NewShippingOptionRow();
            optionRow.Name = shippingGatewayType.Name;
            optionRow.Description = shippingGatewayType.Name + " desc";
            optionRow.SystemKeyword = shippingGatewayType.Name;
            // A new Guid is made for each call, so datasets from repeated calls do not share
            // option ids.
            optionRow.ShippingOptionId = Guid.NewGuid();
            optionRow.ClassName = shippingGatewayType.AssemblyQualifiedName;
            optionRow.Created = DateTime.Now.AddDays(-1);
            optionRow.Modified = DateTime.Now;

            shippingData.ShippingOption.AddShippingOptionRow(optionRow);

            // Two methods are built. For i = 0 the name is "ShippingMethod 0" with base price 45;
            // for i = 1 it is "ShippingMethod 1" with base price 48. Both are active, both are
            // flagged default, and both use USD and language "en".
            for (var i = 0; i < 2; i++)
            {
                var shippingMethodRow = shippingData.ShippingMethod.NewShippingMethodRow();
                shippingMethodRow.ShippingMethodId = Guid.NewGuid();
                shippingMethodRow.Modified = shippingMethodRow.Created = DateTime.UtcNow;
                shippingMethodRow.DisplayName = shippingMethodRow.Name = shippingMethodRow.Description = $"ShippingMethod {i}";
                shippingMethodRow.BasePrice = 45 + (i * 3);
                shippingMethodRow.Currency = "USD";
                shippingMethodRow.LanguageId = "en";
                shippingMethodRow.IsActive = shippingMethodRow.IsDefault = true;
                // The method row points to the option created above through its ShippingOptionId.
                shippingMethodRow.ShippingOptionId = optionRow.ShippingOptionId;
                shippingData.ShippingMethod.Rows.Add(shippingMethodRow);

                // Each method gets a market link row, and that row always uses MarketId.Default
                // whatever market the caller will use.
                var marketShipping = shippingData.MarketShippingMethods.NewMarketShippingMethodsRow();
                marketShipping.ShippingMethodId = shippingMethodRow.ShippingMethodId;
                marketShipping.MarketId = MarketId.Default.Value;
                shippingData.MarketShippingMethods.Rows.Add(marketShipping);
            }

            return shippingData;
        }

        /// <summary>
        /// Returns a dataset holding a single active catalog row, valid from one day back to one
        /// day ahead, with sort order 1.
        /// </summary>
        public static CatalogDto CreateCatalogDto()
        {
            CatalogDto catalog = new CatalogDto();
            var catalogRow = catalog.Catalog.NewCatalogRow();
            catalogRow.Modified = catalogRow.Created = DateTime.UtcNow;
            catalogRow.Name = "";
            catalogRow.StartDate = DateTime.Now.AddDays(-1);
            catalogRow.EndDate = DateTime.Now.AddDays(1);
            catalogRow.SortOrder = 1;
            catalogRow.IsActive = true;
            catalog.Catalog.Rows.Add(catalogRow);
            return catalog;
        }

        /// <summary>
        /// Builds a shipment for the address and copies both the id and the name from the shipping
        /// method row.
        /// </summary>
        public static Shipment CreateShipmentWithShippingMethod(OrderAddress orderAddress, ShippingMethodDto.ShippingMethodRow shippingMethod)
        {
            var shipment = CreateShipment(orderAddress);
            shipment.ShippingMethodId = shippingMethod.ShippingMethodId;
            shipment.ShippingMethodName = shippingMethod.Name;
            return shipment;
        }

        /// <summary>
        /// The shipment refers to the address by its Name, so that name is what ties the two
        /// together. CreatorId comes from the current principal's contact id.
        /// </summary>
        public static Shipment CreateShipment(OrderAddress orderAddress)
        {
            return new Shipment
            {
                CreatorId = PrincipalInfo.CurrentPrincipal.GetContactId().ToString(),
                Created = DateTime.UtcNow,
                ShippingAddressId = orderAddress.Name
            };
        }

        /// <summary>
        /// The order group creates the shipment through the factory, and the address object is
        /// assigned directly. The shipping method id is set only when a row is supplied; otherwise
        /// it keeps whatever the created shipment has.
        /// </summary>
        public static IShipment CreateIShipment(IOrderGroup orderGroup, IOrderAddress orderAddress, IOrderGroupFactory orderGroupFactory, ShippingMethodDto.ShippingMethodRow shippingMethod = null)
        {
            var shipment = orderGroup.CreateShipment(orderGroupFactory);
            shipment.ShippingAddress = orderAddress;

            if (shippingMethod != null)
            {
                shipment.ShippingMethodId = shippingMethod.ShippingMethodId;
            }

            return shipment;
        }

        /// <summary>
        /// Loads the meta class first and throws before any row exists if it is missing. The
        /// catalog defaults to CatalogTestHelper.RootCatalogId and the name defaults to the code.
        /// The entry is active from one hour ago until two years ahead. Passing an existing
        /// dataTable adds the row to that table, so several entries can share one table.
        /// </summary>
        public static CatalogEntryDto.CatalogEntryRow CreateEntryRow(string code, string name = null, int? catalogId = null,
           string classTypeId = "Variation", string metaClassName = CatalogTestHelper.DefaultMetaDataClassName, bool isActive = true, CatalogEntryDto.CatalogEntryDataTable dataTable = null)
        {
            var metaClass = MetaClass.Load(CatalogContext.MetaDataContext, metaClassName);
            if (metaClass == null)
            {
                throw new Exception(string.Format("Metaclass {0} could not be loaded", metaClassName));
            }

            dataTable = dataTable ?? new CatalogEntryDto.CatalogEntryDataTable();
            var dr = dataTable.NewCatalogEntryRow();
            dr.CatalogId = (catalogId == null) ? CatalogTestHelper.RootCatalogId : catalogId.Value;
            dr.ClassTypeId = classTypeId;
            dr.Code = code;
            // Both dates are stored in UTC. The end date converts local time, while the start date
            // uses UtcNow directly.
            dr.EndDate = DateTime.Now.AddYears(2).ToUniversalTime();
            dr.IsActive = isActive;
            dr.MetaClassId = metaClass.Id;
            dr.Name = name ?? code;
            dr.StartDate = DateTime.UtcNow.AddHours(-1);
            dataTable.AddCatalogEntryRow(dr);

            return dr;
        }

        /// <summary>
        /// Builds a variation row for the given entry id with list price 1000.00 and allowed
        /// quantities from 1 to 50, with inventory tracking on. The merchant id is explicitly null,
        /// and the package, tax category and warehouse ids are 0. The dimensions and weight default
        /// to 0.
        /// </summary>
        public static CatalogEntryDto.VariationRow CreateVariationRow(int catalogEntryId, double height = 0, double width = 0, double length = 0, double weight = 0, CatalogEntryDto.VariationDataTable dataTable = null)
        {
            dataTable = dataTable ?? new CatalogEntryDto.VariationDataTable();
            var dr = dataTable.NewVariationRow();
            dr.ListPrice = 1000.00m;
            dr.MaxQuantity = 50m;
            dr.SetMerchantIdNull();
            dr.MinQuantity = 1;
            dr.PackageId = 0;
            dr.TaxCategoryId = 0;
            dr.TrackInventory = true;
            dr.WarehouseId = 0;
            dr.Weight = weight;
            dr.Length = length;
            dr.Height = height;
            dr.Width = width;
            dr.CatalogEntryId = catalogEntryId;
            dataTable.AddVariationRow(dr);

            return dr;
        }

        /// <summary>
        /// Builds an SEO row for an entry. The language defaults to "en", and a null uriSegment is
        /// replaced so that column is not left null.
        /// </summary>
        public static CatalogEntryDto.CatalogItemSeoRow CreateEntryItemSeoRow(int catalogEntryId, string uri, string uriSegment = null, string languageCode = null, CatalogEntryDto.CatalogItemSeoDataTable dataTable = null)
        {
            dataTable = dataTable ?? new CatalogEntryDto.CatalogItemSeoDataTable();
            var dr = dataTable.NewCatalogItemSeoRow();
            dr.CatalogEntryId = catalogEntryId;
            // Avoiding "An item with the same key has already been added." exception which is caused by "IX_ItemSeo_ContentLink"
            dr.CatalogNodeId = 0;
            dr.Description = "DESCRIPTION";
            dr.LanguageCode = languageCode ?? "en";
            dr.Uri = uri;
            dr.UriSegment = uriSegment ?? "";
            dataTable.AddCatalogItemSeoRow(dr);

            return dr;
        }

        /// <summary>
        /// Always uses a fresh table. The row is tied to the entry, with node id 0, group "small"
        /// and sort order 0; the asset type defaults to the content image type name.
        /// </summary>
        public static CatalogEntryDto.CatalogItemAssetRow CreateEntryItemAssetRow(int catalogEntryId, string assetKey, string assetType = "episerver.core.icontentimage")
        {
            var dataTable = new CatalogEntryDto.CatalogItemAssetDataTable();
            var dr = dataTable.NewCatalogItemAssetRow();
            dr.AssetKey = assetKey;
            dr.AssetType = assetType;
            dr.CatalogEntryId = catalogEntryId;
            dr.CatalogNodeId = 0;
            dr.GroupName = "small";
            dr.SortOrder = 0;
            dataTable.AddCatalogItemAssetRow(dr);

            return dr;
        }

        /// <summary>
        /// Builds a named association row for the entry in a fresh table, with sort order 0.
        /// </summary>
        public static CatalogAssociationDto.CatalogAssociationRow CreateCatalogAssociationRow(int catalogEntryId, string name)
        {
            var dataTable = new CatalogAssociationDto.CatalogAssociationDataTable();
            var dr = dataTable.NewCatalogAssociationRow();
            dr.AssociationName = name;
            dr.CatalogEntryId = catalogEntryId;
            dr.SortOrder = 0;
            dataTable.AddCatalogAssociationRow(dr);

            return dr;
        }

        /// <summary>
        /// Links an entry to an association with type "REQUIRED". CatalogEntryId receives
        /// associatedId, the entry being associated, under the association given by
        /// catalogAssociationId.
        /// </summary>
        public static CatalogAssociationDto.CatalogEntryAssociationRow CreateCatalogEntryAssociationRow(int catalogAssociationId, int sourceCatalogEntryId, int associatedId)
        {
            var dataTable = new CatalogAssociationDto.CatalogEntryAssociationDataTable();
            var dr = dataTable.NewCatalogEntryAssociationRow();
            dr.AssociationTypeId = "REQUIRED";
            dr.CatalogAssociationId = catalogAssociationId;
            dr.CatalogEntryId = associatedId;
            dr.SortOrder = 0;
            dataTable.AddCatalogEntryAssociationRow(dr);

            return dr;
        }

        /// <summary>
        /// Places an entry under a node. The catalog defaults to the root catalog id, and the
        /// relation is not primary unless isPrimary is set.
        /// </summary>
        public static CatalogRelationDto.NodeEntryRelationRow CreateNodeEntryRelationRow(int entryId, int nodeId, int? catalogId = null, int sortOrder = 0, bool isPrimary = false)
        {
            var dataTable = new CatalogRelationDto.NodeEntryRelationDataTable();
            var dr = dataTable.NewNodeEntryRelationRow();
            dr.CatalogId = (catalogId == null) ? CatalogTestHelper.RootCatalogId : catalogId.Value;
            dr.CatalogNodeId = nodeId;
            dr.CatalogEntryId = entryId;
            dr.SortOrder = sortOrder;
            dr.IsPrimary = isPrimary;
            dataTable.AddNodeEntryRelationRow(dr);

            return dr;
        }

        /// <summary>
        /// Links a parent entry to a child entry using the given relation type string. Quantity
        /// defaults to 1 and the group name defaults to "default".
        /// </summary>
        public static CatalogRelationDto.CatalogEntryRelationRow CreateEntryRelationRow(int parentEntryId, int childEntryId, string relationType, decimal quantity = 1, int sortOrder = 0, string groupName = "default")
        {
            var dataTable = new CatalogRelationDto.CatalogEntryRelationDataTable();
            var dr = dataTable.NewCatalogEntryRelationRow();

            dr.ChildEntryId = childEntryId;
            dr.ParentEntryId = parentEntryId;
            dr.Quantity = quantity;
            dr.SortOrder = sortOrder;
            dr.RelationTypeId = relationType;
            dr.GroupName = groupName;
            dataTable.AddCatalogEntryRelationRow(dr);

            return dr;
        }

        /// <summary>
        /// Builds a minimal warehouse with only a code, an empty contact block and local creation
        /// and modification times. The overload further down fills every field.
        /// </summary>
        public static Warehouse CreateWarehouse(string code)
        {
            return new Warehouse()
            {
                Code = code,
                ContactInformation = new WarehouseContactInformation(),
                Created = DateTime.Now,
                Modified = DateTime.Now
            };
        }

        /// <summary>
        /// Same load-or-throw check as CreateEntryRow, with the default meta class "CatalogNodeEx".
        /// The parent defaults to CatalogTestHelper.DefaultCatalogNodeId and the catalog to the
        /// root catalog. The node is active from now until two years ahead, in local time.
        /// </summary>
        public static CatalogNodeDto.CatalogNodeRow CreateNodeRow(string code, string name, int? catalogId = null, int? parentNodeId = null,
            string metaClassName = "CatalogNodeEx", bool isActive = true, CatalogNodeDto.CatalogNodeDataTable dataTable = null)
        {
            var metaClass = MetaClass.Load(CatalogContext.MetaDataContext, metaClassName);
            if (metaClass == null)
            {
                throw new Exception(string.Format("Metaclass {0} could not be loaded", metaClassName));
            }

            dataTable = dataTable ?? new CatalogNodeDto.CatalogNodeDataTable();
            var dr = dataTable.NewCatalogNodeRow();
            dr.CatalogId = catalogId == null ? CatalogTestHelper.RootCatalogId : catalogId.Value;
            dr.StartDate = DateTime.Now;
            dr.EndDate = DateTime.Now.AddYears(2);
            dr.Name = name;
            dr.Code = code;
            dr.ParentNodeId = parentNodeId ?? CatalogTestHelper.DefaultCatalogNodeId;
            dr.IsActive = isActive;
            dr.SortOrder = 0;
            dr.MetaClassId = metaClass.Id;
            dataTable.AddCatalogNodeRow(dr);

            return dr;
        }

        /// <summary>
        /// Mirrors CreateEntryItemSeoRow with the roles swapped: the node id is set and the entry
        /// id is 0.
        /// </summary>
        public static CatalogNodeDto.CatalogItemSeoRow CreateNodeItemSeoRow(int catalogNodeId, string uri, string uriSegment = null, string languageCode = null, CatalogNodeDto.CatalogItemSeoDataTable dataTable = null)
        {
            dataTable = dataTable ?? new CatalogNodeDto.CatalogItemSeoDataTable();
            var dr = dataTable.NewCatalogItemSeoRow();
            // Avoiding "An item with the same key has already been added." exception which is caused by "IX_ItemSeo_ContentLink"
            dr.CatalogEntryId = 0;
            dr.CatalogNodeId = catalogNodeId;
            dr.Description = "DESCRIPTION";
            dr.LanguageCode = languageCode ?? "en";
            dr.Uri = uri;
            dr.UriSegment = uriSegment ?? "";
            dataTable.AddCatalogItemSeoRow(dr);

            return dr;
        }

        /// <summary>
        /// Builds an active, primary catalog row in a fresh table. It starts one year back and ends
        /// two years ahead. Currency, weight unit, language and length unit default to "eur",
        /// "kgs", "en" and "cm".
        /// </summary>
        public static CatalogDto.CatalogRow CreateCatalogRow(string name, int sortOrder, string defaultCurrency = "eur",
            string weightBase = "kgs", string defaultLanguage = "en", string lengthBase = "cm")
        {
            CatalogDto.CatalogDataTable tbl = new CatalogDto.CatalogDataTable();
            CatalogDto.CatalogRow catalog = tbl.NewCatalogRow();

            catalog.Name = name;
            catalog.StartDate = DateTime.UtcNow.AddYears(-1);
            catalog.EndDate = DateTime.Now.AddYears(2);
            catalog.IsActive = true;
            catalog.SortOrder = sortOrder;
            catalog.Created = DateTime.Now;
            catalog.Modified = DateTime.Now;
            catalog.IsPrimary = true;
            catalog.DefaultCurrency = defaultCurrency;
            catalog.WeightBase = weightBase;
            catalog.DefaultLanguage = defaultLanguage;
            catalog.LengthBase = lengthBase;

            tbl.AddCatalogRow(catalog);

            return catalog;
        }

        /// <summary>
        /// Adds one language code to a catalog id in a fresh table.
        /// </summary>
        public static CatalogDto.CatalogLanguageRow CreateCatalogLanguageRow(int catalogId, string languageCode)
        {
            CatalogDto.CatalogLanguageDataTable tbl = new CatalogDto.CatalogLanguageDataTable();
            var catalogLanguage = tbl.NewCatalogLanguageRow();
            catalogLanguage.CatalogId = catalogId;
            catalogLanguage.LanguageCode = languageCode;
            tbl.AddCatalogLanguageRow(catalogLanguage);
            return catalogLanguage;
        }

        /// <summary>
        /// Builds a tax category row that has only a name set.
        /// </summary>
        public static CatalogTaxDto.TaxCategoryRow CreateTaxCategory(string name)
        {
            CatalogTaxDto.TaxCategoryDataTable tbl = new CatalogTaxDto.TaxCategoryDataTable();
            CatalogTaxDto.TaxCategoryRow taxCategory = tbl.NewTaxCategoryRow();
            taxCategory.Name = name;
            tbl.AddTaxCategoryRow(taxCategory);
            return taxCategory;
        }

        /// <summary>
        /// Loads the meta class or throws, then creates the object with "admin" as creator and
        /// modifier.
        /// </summary>
        public static MetaObject CreateMetaObject(string metaClassName, int objectId, string displayName, string description = "Testing Description", string language = "en", IDictionary<string, object> metaObjectValues = null)
        {
            MetaClass metaClass = MetaClass.Load(CatalogContext.MetaDataContext, metaClassName);
            if (metaClass == null)
                throw new Exception(string.Format("Metaclass {0} could not be loaded", metaClassName));

            MetaObject obj = new MetaObject(metaClass, objectId);
            obj.CreatorId = "admin";
            obj.ModifierId = "admin";

            // DisplayName and Description are written only when the class defines those fields, so
            // classes without them do not fail here.
            if (metaClass.MetaFields["DisplayName"] != null)
                MetaHelper.SetMetaFieldValue(CatalogContext.MetaDataContext, obj, "DisplayName", new object[] { displayName });

            if (metaClass.MetaFields["Description"] != null)
                MetaHelper.SetMetaFieldValue(CatalogContext.MetaDataContext, obj, "Description", new object[] { description });

            // With no extra values, the object keeps only the fields set above.
            if (metaObjectValues == null)
            {
                return obj;
            }

            foreach (var keyValue in metaObjectValues)
            {
                // SetMetaFieldValue takes an object array. A value that is already an object[] is
                // passed as is, for multi-value fields; any other value is wrapped in a
                // one-element array. For example, "Size" with value "M" becomes new object[] { "M"
                // }.
                var value = keyValue.Value as object[] ?? new[] { keyValue.Value };
                MetaHelper.SetMetaFieldValue(CatalogContext.MetaDataContext, obj, keyValue.Key, value);
            }

            return obj;
        }

        /// <summary>
        /// Gets a default T under campaignRoot and gives it a name, a one-day window starting now
        /// and an active flag. It targets every market that the market service returns. The
        /// caller's action runs after these defaults so it can override them. The campaign is then
        /// published, and its reference is returned without a version.
        /// </summary>
        public static ContentReference CreateCampaign<T>(ContentReference campaignRoot, Action<T> action) where T : SalesCampaign
        {
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var campaign = repo.GetDefault<T>(campaignRoot);
            campaign.Name = "My campaign";
            campaign.ValidFrom = DateTime.Now;
            campaign.ValidUntil = DateTime.Now.AddDays(1);
            campaign.IsActive = true;
            campaign.TargetMarkets = ServiceLocator.Current.GetInstance<IMarketService>().GetAllMarkets().Select(m => m.MarketId.Value).ToList();
            action(campaign);

            return repo.Save(campaign, SaveAction.Publish).ToReferenceWithoutVersion();
        }

        /// <summary>
        /// Like CreateCampaign, but the promotion is created under the campaign link and sets no
        /// markets. It is active for one day from now, the action runs last, and the promotion is
        /// published.
        /// </summary>
        public static ContentReference CreatePromotion<T>(ContentReference campaignLink, Action<T> action) where T : PromotionData
        {
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var promotion = repo.GetDefault<T>(campaignLink);
            promotion.Name = "My promotion";
            promotion.Schedule.ValidFrom = DateTime.Now;
            promotion.Schedule.ValidUntil = DateTime.Now.AddDays(1);
            promotion.IsActive = true;

            action(promotion);
            return repo.Save(promotion, SaveAction.Publish).ToReferenceWithoutVersion();
        }

        /// <summary>
        /// Builds a fully populated warehouse that is not saved. WarehouseId is null, and the
        /// warehouse is active, primary, a fulfillment center, a pickup location and a delivery
        /// location. Created and Modified share one UTC timestamp.
        /// </summary>
        public static IWarehouse CreateWarehouse(string warehouseCode, Action<Warehouse> updateWarehouse)
        {
            var now = DateTime.UtcNow;
            var warehouse = new Warehouse
            {
                WarehouseId = default(int?),
                Name = "Test Warehouse",
                CreatorId = "tester",
                Created = now,
                ModifierId = "tester",
                Modified = now,
                IsActive = true,
                IsPrimary = true,
                SortOrder = 1,
                Code = warehouseCode,
                ContactInformation = new WarehouseContactInformation
                {
                    FirstName = "Test",
                    LastName = "User",
                    Organization = "Test Organization",
                    Line1 = "Line 1",
                    Line2 = "Line 2",
                    City = "City",
                    State = "State",
                    CountryCode = "Country Code",
                    PostalCode = "Postal Code",
                    RegionCode = "Region Code",
                    DaytimePhoneNumber = "Daytime Phone Number",
                    EveningPhoneNumber = "Evening Phone Number",
                    FaxNumber = "Fax Number",
                    Email = "Email"
                },
                FulfillmentPriorityOrder = 2,
                IsFulfillmentCenter = true,
                IsPickupLocation = true,
                IsDeliveryLocation = true
            };

            // Runs the callback last so it can change any default; passing null keeps the
            // defaults.
            updateWarehouse?.Invoke(warehouse);
            return warehouse;
        }
    }
}
