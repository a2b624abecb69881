// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.InventoryService, written from how src/ uses them.
using System;
using System.Collections.Generic;

namespace Mediachase.Commerce.InventoryService
{
    public class InventoryRecord
    {
        public string CatalogEntryCode { get; set; }
        public string WarehouseCode { get; set; }
        public bool IsTracked { get; set; }
        public decimal PurchaseAvailableQuantity { get; set; }
        public DateTime PurchaseAvailableUtc { get; set; }
        public decimal BackorderAvailableQuantity { get; set; }
        public DateTime BackorderAvailableUtc { get; set; }
        public decimal ReorderMinQuantity { get; set; }
        public decimal PreorderAvailableQuantity { get; set; }
        public DateTime PreorderAvailableUtc { get; set; }
    }

    /// <summary>
    /// Only Get and Save are declared in this stub; the platform's IInventoryService also offers
    /// queries, inserts, deletes and stock requests.
    /// </summary>
    public interface IInventoryService
    {
        InventoryRecord Get(string catalogEntryCode, string warehouseCode);
        void Save(IEnumerable<InventoryRecord> records);
    }

    // The platform's inventory in memory, one record per entry code and warehouse.
    public class InMemoryInventoryService : IInventoryService
    {
        private readonly Dictionary<(string, string), InventoryRecord> _records = new Dictionary<(string, string), InventoryRecord>();

        public InventoryRecord Get(string catalogEntryCode, string warehouseCode)
        {
            return _records.TryGetValue((catalogEntryCode, warehouseCode), out var record) ? record : null;
        }

        public void Save(IEnumerable<InventoryRecord> records)
        {
            foreach (var record in records)
            {
                _records[(record.CatalogEntryCode, record.WarehouseCode)] = record;
            }
        }
    }
}
