// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Catalog.Dto, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mediachase.Data.Provider;

namespace Mediachase.Commerce.Catalog.Dto
{
    // The columns of the SEO rows of entries and of nodes.
    public class ItemSeoRow : DtoRow
    {
        protected ItemSeoRow(DataRowBuilder builder)
            : base(builder)
        {
        }

        public int CatalogEntryId { get => Get<int>(); set => Set(value); }
        public int CatalogNodeId { get => Get<int>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string LanguageCode { get => Get<string>(); set => Set(value); }
        public string Uri { get => Get<string>(); set => Set(value); }
        public string UriSegment { get => Get<string>(); set => Set(value); }
    }

    public class CatalogAssociationDto : DataSet
    {
        public CatalogAssociationDto()
        {
            Tables.Add(CatalogAssociation = new CatalogAssociationDataTable());
            Tables.Add(CatalogEntryAssociation = new CatalogEntryAssociationDataTable());
        }

        public CatalogAssociationDataTable CatalogAssociation { get; }
        public CatalogEntryAssociationDataTable CatalogEntryAssociation { get; }

        public class CatalogAssociationDataTable : DtoTable<CatalogAssociationRow>
        {
            public CatalogAssociationDataTable()
                : base("CatalogAssociation", "CatalogAssociationId")
            {
            }

            public CatalogAssociationRow NewCatalogAssociationRow() => (CatalogAssociationRow)NewRow();

            public void AddCatalogAssociationRow(CatalogAssociationRow row) => Rows.Add(row);
        }

        public class CatalogAssociationRow : DtoRow
        {
            internal CatalogAssociationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogAssociationId { get => Get<int>(); set => Set(value); }
            public string AssociationName { get => Get<string>(); set => Set(value); }
            public int CatalogEntryId { get => Get<int>(); set => Set(value); }
            public int SortOrder { get => Get<int>(); set => Set(value); }
        }

        public class CatalogEntryAssociationDataTable : DtoTable<CatalogEntryAssociationRow>
        {
            public CatalogEntryAssociationDataTable()
                : base("CatalogEntryAssociation")
            {
            }

            public CatalogEntryAssociationRow NewCatalogEntryAssociationRow() => (CatalogEntryAssociationRow)NewRow();

            public void AddCatalogEntryAssociationRow(CatalogEntryAssociationRow row) => Rows.Add(row);
        }

        public class CatalogEntryAssociationRow : DtoRow
        {
            internal CatalogEntryAssociationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string AssociationTypeId { get => Get<string>(); set => Set(value); }
            public int CatalogAssociationId { get => Get<int>(); set => Set(value); }
            public int CatalogEntryId { get => Get<int>(); set => Set(value); }
            public int SortOrder { get => Get<int>(); set => Set(value); }
        }
    }

    public class CatalogDto : DataSet
    {
        public CatalogDto()
        {
            Tables.Add(Catalog = new CatalogDataTable());
            Tables.Add(CatalogLanguage = new CatalogLanguageDataTable());
        }

        public CatalogDataTable Catalog { get; }
        public CatalogLanguageDataTable CatalogLanguage { get; }

        public class CatalogDataTable : DtoTable<CatalogRow>
        {
            public CatalogDataTable()
                : base("Catalog", "CatalogId")
            {
            }

            public CatalogRow NewCatalogRow() => (CatalogRow)NewRow();

            public void AddCatalogRow(CatalogRow row) => Rows.Add(row);
        }

        public class CatalogRow : DtoRow
        {
            internal CatalogRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogId { get => Get<int>(); set => Set(value); }
            public string Name { get => Get<string>(); set => Set(value); }
            public bool IsActive { get => Get<bool>(); set => Set(value); }
            public DateTime StartDate { get => Get<DateTime>(); set => Set(value); }
            public DateTime EndDate { get => Get<DateTime>(); set => Set(value); }
            public int SortOrder { get => Get<int>(); set => Set(value); }
            public DateTime Created { get => Get<DateTime>(); set => Set(value); }
            public DateTime Modified { get => Get<DateTime>(); set => Set(value); }
            public bool IsPrimary { get => Get<bool>(); set => Set(value); }
            public string DefaultCurrency { get => Get<string>(); set => Set(value); }
            public string WeightBase { get => Get<string>(); set => Set(value); }
            public string DefaultLanguage { get => Get<string>(); set => Set(value); }
            public string LengthBase { get => Get<string>(); set => Set(value); }

            /// <summary>
            /// Language rows are found here by a query for an equal CatalogId over the whole table,
            /// not through a data relation as in the platform's typed data set. The result is a
            /// list taken at the time of the call.
            /// </summary>
            public IEnumerable<CatalogLanguageRow> GetCatalogLanguageRows() => ((CatalogDto)Table.DataSet).CatalogLanguage.Where(r => r.CatalogId == CatalogId).ToList();
        }

        public class CatalogLanguageDataTable : DtoTable<CatalogLanguageRow>
        {
            public CatalogLanguageDataTable()
                : base("CatalogLanguage")
            {
            }

            public CatalogLanguageRow NewCatalogLanguageRow() => (CatalogLanguageRow)NewRow();

            public void AddCatalogLanguageRow(CatalogLanguageRow row) => Rows.Add(row);
        }

        public class CatalogLanguageRow : DtoRow
        {
            internal CatalogLanguageRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogId { get => Get<int>(); set => Set(value); }
            public string LanguageCode { get => Get<string>(); set => Set(value); }
        }
    }

    /// <summary>
    /// This stub holds only these four tables, unlike the platform's typed data set for entries,
    /// which holds more.
    /// </summary>
    public class CatalogEntryDto : DataSet
    {
        public CatalogEntryDto()
        {
            Tables.Add(CatalogEntry = new CatalogEntryDataTable());
            Tables.Add(Variation = new VariationDataTable());
            Tables.Add(CatalogItemSeo = new CatalogItemSeoDataTable());
            Tables.Add(CatalogItemAsset = new CatalogItemAssetDataTable());
        }

        public CatalogEntryDataTable CatalogEntry { get; }
        public VariationDataTable Variation { get; }
        public CatalogItemSeoDataTable CatalogItemSeo { get; }
        public CatalogItemAssetDataTable CatalogItemAsset { get; }

        public class CatalogEntryDataTable : DtoTable<CatalogEntryRow>
        {
            public CatalogEntryDataTable()
                : base("CatalogEntry", "CatalogEntryId")
            {
            }

            public CatalogEntryRow NewCatalogEntryRow() => (CatalogEntryRow)NewRow();

            public void AddCatalogEntryRow(CatalogEntryRow row) => Rows.Add(row);
        }

        public class CatalogEntryRow : DtoRow
        {
            internal CatalogEntryRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogEntryId { get => Get<int>(); set => Set(value); }
            public string Code { get => Get<string>(); set => Set(value); }
            public int CatalogId { get => Get<int>(); set => Set(value); }
            public string ClassTypeId { get => Get<string>(); set => Set(value); }
            public DateTime EndDate { get => Get<DateTime>(); set => Set(value); }
            public bool IsActive { get => Get<bool>(); set => Set(value); }
            public int MetaClassId { get => Get<int>(); set => Set(value); }
            public string Name { get => Get<string>(); set => Set(value); }
            public DateTime StartDate { get => Get<DateTime>(); set => Set(value); }
        }

        public class VariationDataTable : DtoTable<VariationRow>
        {
            public VariationDataTable()
                : base("Variation")
            {
            }

            public VariationRow NewVariationRow() => (VariationRow)NewRow();

            public void AddVariationRow(VariationRow row) => Rows.Add(row);
        }

        public class VariationRow : DtoRow
        {
            internal VariationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogEntryId { get => Get<int>(); set => Set(value); }
            public decimal ListPrice { get => Get<decimal>(); set => Set(value); }
            public decimal MaxQuantity { get => Get<decimal>(); set => Set(value); }
            public decimal MinQuantity { get => Get<decimal>(); set => Set(value); }
            public int PackageId { get => Get<int>(); set => Set(value); }
            public int TaxCategoryId { get => Get<int>(); set => Set(value); }
            public bool TrackInventory { get => Get<bool>(); set => Set(value); }
            public int WarehouseId { get => Get<int>(); set => Set(value); }
            public double Weight { get => Get<double>(); set => Set(value); }
            public double Length { get => Get<double>(); set => Set(value); }
            public double Height { get => Get<double>(); set => Set(value); }
            public double Width { get => Get<double>(); set => Set(value); }
            public Guid MerchantId { get => Get<Guid>(); set => Set(value); }

            public void SetMerchantIdNull() => Set(null, nameof(MerchantId));
        }

        public class CatalogItemSeoDataTable : DtoTable<CatalogItemSeoRow>
        {
            public CatalogItemSeoDataTable()
                : base("CatalogItemSeo")
            {
            }

            public CatalogItemSeoRow NewCatalogItemSeoRow() => (CatalogItemSeoRow)NewRow();

            public void AddCatalogItemSeoRow(CatalogItemSeoRow row) => Rows.Add(row);
        }

        public class CatalogItemSeoRow : ItemSeoRow
        {
            internal CatalogItemSeoRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }

        public class CatalogItemAssetDataTable : DtoTable<CatalogItemAssetRow>
        {
            public CatalogItemAssetDataTable()
                : base("CatalogItemAsset")
            {
            }

            public CatalogItemAssetRow NewCatalogItemAssetRow() => (CatalogItemAssetRow)NewRow();

            public void AddCatalogItemAssetRow(CatalogItemAssetRow row) => Rows.Add(row);
        }

        public class CatalogItemAssetRow : DtoRow
        {
            internal CatalogItemAssetRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogEntryId { get => Get<int>(); set => Set(value); }
            public int CatalogNodeId { get => Get<int>(); set => Set(value); }
            public string AssetKey { get => Get<string>(); set => Set(value); }
            public string AssetType { get => Get<string>(); set => Set(value); }
            public string GroupName { get => Get<string>(); set => Set(value); }
            public int SortOrder { get => Get<int>(); set => Set(value); }
        }
    }

    public class CatalogNodeDto : DataSet
    {
        public CatalogNodeDto()
        {
            Tables.Add(CatalogNode = new CatalogNodeDataTable());
            Tables.Add(CatalogItemSeo = new CatalogItemSeoDataTable());
        }

        public CatalogNodeDataTable CatalogNode { get; }
        public CatalogItemSeoDataTable CatalogItemSeo { get; }

        public class CatalogNodeDataTable : DtoTable<CatalogNodeRow>
        {
            public CatalogNodeDataTable()
                : base("CatalogNode", "CatalogNodeId")
            {
            }

            public CatalogNodeRow NewCatalogNodeRow() => (CatalogNodeRow)NewRow();

            public void AddCatalogNodeRow(CatalogNodeRow row) => Rows.Add(row);
        }

        public class CatalogNodeRow : DtoRow
        {
            internal CatalogNodeRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogNodeId { get => Get<int>(); set => Set(value); }
            public int CatalogId { get => Get<int>(); set => Set(value); }
            public DateTime StartDate { get => Get<DateTime>(); set => Set(value); }
            public DateTime EndDate { get => Get<DateTime>(); set => Set(value); }
            public string Name { get => Get<string>(); set => Set(value); }
            public string Code { get => Get<string>(); set => Set(value); }
            public int ParentNodeId { get => Get<int>(); set => Set(value); }
            public bool IsActive { get => Get<bool>(); set => Set(value); }
            public int SortOrder { get => Get<int>(); set => Set(value); }
            public int MetaClassId { get => Get<int>(); set => Set(value); }
        }

        public class CatalogItemSeoDataTable : DtoTable<CatalogItemSeoRow>
        {
            public CatalogItemSeoDataTable()
                : base("CatalogItemSeo")
            {
            }

            public CatalogItemSeoRow NewCatalogItemSeoRow() => (CatalogItemSeoRow)NewRow();

            public void AddCatalogItemSeoRow(CatalogItemSeoRow row) => Rows.Add(row);
        }

        public class CatalogItemSeoRow : ItemSeoRow
        {
            internal CatalogItemSeoRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }
    }

    public class CatalogRelationDto : DataSet
    {
        public CatalogRelationDto()
        {
            Tables.Add(NodeEntryRelation = new NodeEntryRelationDataTable());
            Tables.Add(CatalogEntryRelation = new CatalogEntryRelationDataTable());
        }

        public NodeEntryRelationDataTable NodeEntryRelation { get; }
        public CatalogEntryRelationDataTable CatalogEntryRelation { get; }

        public class NodeEntryRelationDataTable : DtoTable<NodeEntryRelationRow>
        {
            public NodeEntryRelationDataTable()
                : base("NodeEntryRelation")
            {
            }

            public NodeEntryRelationRow NewNodeEntryRelationRow() => (NodeEntryRelationRow)NewRow();

            public void AddNodeEntryRelationRow(NodeEntryRelationRow row) => Rows.Add(row);
        }

        public class NodeEntryRelationRow : DtoRow
        {
            internal NodeEntryRelationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CatalogId { get => Get<int>(); set => Set(value); }
            public int CatalogNodeId { get => Get<int>(); set => Set(value); }
            public int CatalogEntryId { get => Get<int>(); set => Set(value); }
            public int SortOrder { get => Get<int>(); set => Set(value); }
            public bool IsPrimary { get => Get<bool>(); set => Set(value); }
        }

        public class CatalogEntryRelationDataTable : DtoTable<CatalogEntryRelationRow>
        {
            public CatalogEntryRelationDataTable()
                : base("CatalogEntryRelation")
            {
            }

            public CatalogEntryRelationRow NewCatalogEntryRelationRow() => (CatalogEntryRelationRow)NewRow();

            public void AddCatalogEntryRelationRow(CatalogEntryRelationRow row) => Rows.Add(row);
        }

        public class CatalogEntryRelationRow : DtoRow
        {
            internal CatalogEntryRelationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int ParentEntryId { get => Get<int>(); set => Set(value); }
            public int ChildEntryId { get => Get<int>(); set => Set(value); }
            public decimal Quantity { get => Get<decimal>(); set => Set(value); }
            public int SortOrder { get => Get<int>(); set => Set(value); }
            public string RelationTypeId { get => Get<string>(); set => Set(value); }
            public string GroupName { get => Get<string>(); set => Set(value); }
        }
    }

    /// <summary>
    /// Unlike the platform's typed data set, this class is not a DataSet and holds no tables. Only
    /// its nested table and row types can be used.
    /// </summary>
    public class CatalogTaxDto
    {
        public class TaxCategoryDataTable : DtoTable<TaxCategoryRow>
        {
            public TaxCategoryDataTable()
                : base("TaxCategory")
            {
            }

            public TaxCategoryRow NewTaxCategoryRow() => (TaxCategoryRow)NewRow();

            public void AddTaxCategoryRow(TaxCategoryRow row) => Rows.Add(row);
        }

        public class TaxCategoryRow : DtoRow
        {
            internal TaxCategoryRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string Name { get => Get<string>(); set => Set(value); }
        }
    }
}
