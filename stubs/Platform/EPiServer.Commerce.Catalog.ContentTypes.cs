// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Catalog.ContentTypes, written from how src/ uses them.
using System;
using EPiServer.Core;

namespace EPiServer.Commerce.Catalog.ContentTypes
{
    public interface IStockPlacement
    {
        bool TrackInventory { get; }
    }

    public class CatalogContentBase : BasicContent
    {
        public DateTime? StartPublish { get; set; }
    }

    public class CatalogContent : CatalogContentBase
    {
    }

    public class NodeContent : CatalogContentBase
    {
        public string Code { get; set; }
    }

    public class EntryContentBase : CatalogContentBase, IStockPlacement
    {
        public string Code { get; set; }
        public bool TrackInventory { get; set; }
    }
}
