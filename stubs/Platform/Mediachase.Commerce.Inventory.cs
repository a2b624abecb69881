// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Inventory, written from how src/ uses them.
using System;

namespace Mediachase.Commerce.Inventory
{
    public enum InventoryTrackingStatus
    {
        Disabled = 0,
        Enabled = 1
    }

    /// <summary>
    /// IWarehouse declares no members in this stub, unlike the platform's interface, which exposes
    /// a warehouse's code, name and flags.
    /// </summary>
    public interface IWarehouse
    {
    }

    public class Warehouse : IWarehouse
    {
        public int? WarehouseId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string CreatorId { get; set; }
        public DateTime Created { get; set; }
        public string ModifierId { get; set; }
        public DateTime Modified { get; set; }
        public bool IsActive { get; set; }
        public bool IsPrimary { get; set; }
        public int SortOrder { get; set; }
        public int FulfillmentPriorityOrder { get; set; }
        public bool IsFulfillmentCenter { get; set; }
        public bool IsPickupLocation { get; set; }
        public bool IsDeliveryLocation { get; set; }
        public WarehouseContactInformation ContactInformation { get; set; }
    }

    public class WarehouseContactInformation
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Organization { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string RegionCode { get; set; }
        public string DaytimePhoneNumber { get; set; }
        public string EveningPhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string Email { get; set; }
    }
}
