// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Catalog, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using EPiServer.Commerce;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Events.ChangeNotification;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog.Dto;
using Mediachase.Commerce.Catalog.Managers;
using Mediachase.MetaDataPlus;
using Microsoft.Extensions.DependencyInjection;

namespace Mediachase.Commerce.Catalog
{
    public enum CatalogContentType
    {
        Root,
        Catalog,
        CatalogNode,
        CatalogEntry
    }

    public class CatalogKey
    {
        public CatalogKey(string catalogEntryCode)
        {
            CatalogEntryCode = catalogEntryCode;
        }

        public CatalogKey(CatalogEntryDto.CatalogEntryRow entryRow)
            : this(entryRow.Code)
        {
        }

        public string CatalogEntryCode { get; }
    }

    public class CatalogEntryChange
    {
        public int CatalogEntryId { get; set; }
    }

    public class CatalogAssociationChange
    {
        public int CatalogEntryId { get; set; }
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

    public interface ICatalogSystem
    {
        CatalogDto GetCatalogDto();
        CatalogEntryDto GetCatalogEntryDto(string code, CatalogEntryResponseGroup responseGroup);
        CatalogNodeDto GetCatalogNodeDto(int nodeId);
        CatalogNodeDto GetCatalogNodeDto(string code, CatalogNodeResponseGroup responseGroup);
        void SaveCatalog(CatalogDto dto);
        void SaveCatalogEntry(CatalogEntryDto dto);
        void SaveCatalogNode(CatalogNodeDto dto);
        void SaveCatalogRelationDto(CatalogRelationDto dto);
        void SaveCatalogAssociation(CatalogAssociationDto dto);
        void DeleteCatalogEntry(int entryId, bool recursive);
        void DeleteCatalogNode(int nodeId);
    }

    public static class CatalogContext
    {
        public static ICatalogSystem Current => ServiceLocator.Current.GetInstance<ICatalogSystem>();

        public static MetaDataContext MetaDataContext => MetaDataContext.Instance;
    }

    // The platform's catalog in memory: one store of DTO rows, whose catalogs, nodes and entries are also kept as content.
    public class InMemoryCatalogSystem : ICatalogSystem, IRelationRepository
    {
        private readonly DataSet _store = new DataSet();
        private readonly InMemoryContentRepository _contents;
        private readonly ReferenceConverter _referenceConverter;
        private int _lastId;

        public InMemoryCatalogSystem(InMemoryContentRepository contents)
        {
            _contents = contents;
            _referenceConverter = new ReferenceConverter(contents, this);
            contents.NewLinkFor = content => content is CatalogContentBase
                ? _referenceConverter.GetContentLink(++_lastId, content is EntryContentBase ? CatalogContentType.CatalogEntry : content is NodeContent ? CatalogContentType.CatalogNode : CatalogContentType.Catalog, 0)
                : null;
        }

        public ReferenceConverter ReferenceConverter => _referenceConverter;

        public CatalogDto GetCatalogDto()
        {
            return Fill(new CatalogDto(), null, null);
        }

        /// <summary>
        /// The response group is ignored here, so every stored table with a CatalogEntryId column
        /// is filled for the entry found. The platform fills only the tables that the group asks
        /// for.
        /// </summary>
        public CatalogEntryDto GetCatalogEntryDto(string code, CatalogEntryResponseGroup responseGroup)
        {
            var row = Rows("CatalogEntry", "Code", code).FirstOrDefault();
            return row == null ? new CatalogEntryDto() : Fill(new CatalogEntryDto(), "CatalogEntryId", row["CatalogEntryId"]);
        }

        public CatalogNodeDto GetCatalogNodeDto(int nodeId)
        {
            return Fill(new CatalogNodeDto(), "CatalogNodeId", nodeId);
        }

        public CatalogNodeDto GetCatalogNodeDto(string code, CatalogNodeResponseGroup responseGroup)
        {
            var row = Rows("CatalogNode", "Code", code).FirstOrDefault();
            return row == null ? new CatalogNodeDto() : GetCatalogNodeDto((int)row["CatalogNodeId"]);
        }

        public void SaveCatalog(CatalogDto dto)
        {
            Save(dto);
            foreach (var row in dto.Catalog)
            {
                Put<CatalogContent>(row.CatalogId, CatalogContentType.Catalog, c => c.Name = row.Name);
            }
        }

        public void SaveCatalogEntry(CatalogEntryDto dto)
        {
            var added = dto.CatalogEntry.Where(r => r.RowState == DataRowState.Added).ToList();
            var changed = dto.HasChanges();
            Save(dto);
            foreach (var row in dto.CatalogEntry)
            {
                Put<EntryContentBase>(row.CatalogEntryId, CatalogContentType.CatalogEntry, c =>
                {
                    c.Code = row.Code;
                    c.Name = row.Name;
                    c.TrackInventory = dto.Variation.Any(v => v.CatalogEntryId == row.CatalogEntryId && v.TrackInventory);
                    c.ParentLink ??= Link(row.CatalogId, CatalogContentType.Catalog);
                });
                if (changed)
                {
                    var change = new CatalogEntryChange { CatalogEntryId = row.CatalogEntryId };
                    Notify(added.Contains(row) ? null : change, change);
                }
            }
        }

        public void SaveCatalogNode(CatalogNodeDto dto)
        {
            Save(dto);
            foreach (var row in dto.CatalogNode)
            {
                Put<NodeContent>(row.CatalogNodeId, CatalogContentType.CatalogNode, c =>
                {
                    c.Code = row.Code;
                    c.Name = row.Name;
                    c.ParentLink = row.ParentNodeId > 0 ? Link(row.ParentNodeId, CatalogContentType.CatalogNode) : Link(row.CatalogId, CatalogContentType.Catalog);
                });
            }
        }

        public void SaveCatalogRelationDto(CatalogRelationDto dto)
        {
            Save(dto);
            foreach (var row in dto.NodeEntryRelation.Where(r => r.CatalogNodeId > 0))
            {
                // The first node an entry is placed in becomes its parent.
                Put<EntryContentBase>(row.CatalogEntryId, CatalogContentType.CatalogEntry, c =>
                {
                    if (c.ParentLink == null || _referenceConverter.GetContentType(c.ParentLink) == CatalogContentType.Catalog)
                    {
                        c.ParentLink = Link(row.CatalogNodeId, CatalogContentType.CatalogNode);
                    }
                });
            }
        }

        public void SaveCatalogAssociation(CatalogAssociationDto dto)
        {
            if (!dto.HasChanges())
            {
                return;
            }
            var added = dto.CatalogAssociation.Where(r => r.RowState == DataRowState.Added).ToList();
            Save(dto);
            foreach (var row in dto.CatalogAssociation)
            {
                var change = new CatalogAssociationChange { CatalogEntryId = row.CatalogEntryId };
                Notify(added.Contains(row) ? null : change, change);
            }
        }

        /// <summary>
        /// The recursive flag is ignored here, so child entries and their CatalogEntryRelation rows
        /// are kept. In the platform, that flag decides whether the entry's children are deleted
        /// too.
        /// </summary>
        public void DeleteCatalogEntry(int entryId, bool recursive)
        {
            foreach (var row in Rows("CatalogAssociation", "CatalogEntryId", entryId).ToList())
            {
                Notify(new CatalogAssociationChange { CatalogEntryId = (int)row["CatalogEntryId"] }, null);
            }
            Notify(new CatalogEntryChange { CatalogEntryId = entryId }, null);
            Delete("CatalogEntryId", entryId);
            _contents.Delete(Link(entryId, CatalogContentType.CatalogEntry), true, EPiServer.Security.AccessLevel.NoAccess);
        }

        public void DeleteCatalogNode(int nodeId)
        {
            Delete("CatalogNodeId", nodeId);
            _contents.Delete(Link(nodeId, CatalogContentType.CatalogNode), true, EPiServer.Security.AccessLevel.NoAccess);
        }

        public IEnumerable<T> GetChildren<T>(ContentReference parentLink) where T : Relation
        {
            return Relations().OfType<T>().Where(r => parentLink.CompareToIgnoreWorkID(r.Parent)).ToList();
        }

        public IEnumerable<T> GetParents<T>(ContentReference childLink) where T : Relation
        {
            return Relations().OfType<T>().Where(r => childLink.CompareToIgnoreWorkID(r.Child)).ToList();
        }

        /// <summary>
        /// These three members throw here, unlike the platform's relation repository, which writes
        /// the changes. In this stub, relations and node parents change only through
        /// SaveCatalogRelationDto and SaveCatalogNode.
        /// </summary>
        public void RemoveRelations(IEnumerable<Relation> relations)
        {
            throw new NotSupportedException("Relations are saved as catalog relation rows.");
        }

        public void UpdateRelations(IEnumerable<Relation> relations)
        {
            throw new NotSupportedException("Relations are saved as catalog relation rows.");
        }

        public void SetNodeParent(ContentReference contentLink, ContentReference newParentLink)
        {
            throw new NotSupportedException("Node parents are saved as catalog node rows.");
        }

        private IEnumerable<Relation> Relations()
        {
            return Rows("NodeEntryRelation", null, null)
                .Select(r => (Relation)new NodeRelation
                {
                    Parent = Link((int)r["CatalogNodeId"], CatalogContentType.CatalogNode),
                    Child = Link((int)r["CatalogEntryId"], CatalogContentType.CatalogEntry),
                    TargetCatalog = Link((int)r["CatalogId"], CatalogContentType.Catalog)
                })
                .Concat(Rows("CatalogEntryRelation", null, null).Select(r => new EntryRelation
                {
                    Parent = Link((int)r["ParentEntryId"], CatalogContentType.CatalogEntry),
                    Child = Link((int)r["ChildEntryId"], CatalogContentType.CatalogEntry),
                    GroupName = r["GroupName"] as string
                }));
        }

        // Hands a change to the listeners of every registered change processor, and the keys they return to that processor.
        private static void Notify<TChange>(TChange before, TChange after)
        {
            foreach (var processor in ServiceLocator.Current.GetServices<IChangeProcessor<string>>())
            {
                var keys = processor.Listeners.OfType<IChangeListener<TChange, string>>().SelectMany(l => l.NotifyChange(before, after)).ToList();
                processor.ProcessItems(keys, CancellationToken.None);
            }
        }

        private ContentReference Link(int id, CatalogContentType type)
        {
            return _referenceConverter.GetContentLink(id, type, 0);
        }

        private void Put<T>(int id, CatalogContentType type, Action<T> update) where T : CatalogContentBase, new()
        {
            if (!_contents.TryGet(Link(id, type), out T content))
            {
                content = new T { ContentLink = Link(id, type) };
            }
            update(content);
            _contents.Save(content, SaveAction.Publish);
        }

        // New rows get their stored ids, each new id is carried to the rows of the DTO that point at it, and the changes are accepted.
        private void Save(DataSet dto)
        {
            foreach (DataTable table in dto.Tables)
            {
                var stored = Stored(table);
                var id = table.Columns.Cast<DataColumn>().FirstOrDefault(c => c.AutoIncrement);
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Added && id != null)
                    {
                        var oldId = row[id];
                        // One counter numbers the new rows of every table and the content links
                        // from NewLinkFor. So no id repeats across tables here, whereas the
                        // platform's database numbers each table on its own. For example, a new
                        // catalog and then a new entry get 1 and 2, not 1 and 1.
                        row[id] = ++_lastId;
                        foreach (var other in dto.Tables.Cast<DataTable>().Where(t => t != table && t.Columns.Contains(id.ColumnName)))
                        {
                            foreach (var child in other.Rows.Cast<DataRow>().Where(r => oldId.Equals(r[id.ColumnName])))
                            {
                                child[id.ColumnName] = _lastId;
                            }
                        }
                    }
                    // Only added rows reach the store. Changed and deleted rows of the DTO leave
                    // the stored rows as they were, after AcceptChanges clears their state, while
                    // the platform writes updates and deletions as well.
                    if (row.RowState == DataRowState.Added)
                    {
                        stored.Rows.Add(row.ItemArray);
                    }
                }
            }
            dto.AcceptChanges();
        }

        private T Fill<T>(T dto, string column, object value) where T : DataSet
        {
            foreach (DataTable table in dto.Tables)
            {
                foreach (var row in Rows(Stored(table).TableName, column, value))
                {
                    table.LoadDataRow(row.ItemArray, true);
                }
            }
            return dto;
        }

        private void Delete(string column, int id)
        {
            foreach (DataTable table in _store.Tables)
            {
                foreach (var row in Rows(table.TableName, column, id).ToList())
                {
                    table.Rows.Remove(row);
                }
            }
        }

        private IEnumerable<DataRow> Rows(string tableName, string column, object value)
        {
            var table = _store.Tables[tableName];
            return table == null || (column != null && !table.Columns.Contains(column))
                ? Enumerable.Empty<DataRow>()
                : table.Rows.Cast<DataRow>().Where(r => column == null || value.Equals(r[column]));
        }

        private DataTable Stored(DataTable table)
        {
            if (!_store.Tables.Contains(table.TableName))
            {
                var stored = _store.Tables.Add(table.TableName);
                foreach (DataColumn column in table.Columns)
                {
                    stored.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            return _store.Tables[table.TableName];
        }
    }
}
