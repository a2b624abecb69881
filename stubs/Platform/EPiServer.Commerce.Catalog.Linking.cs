// A plain stand-in of the platform's types in the namespace EPiServer.Commerce.Catalog.Linking, written from how src/ uses them.
using System.Collections.Generic;
using EPiServer.Core;

namespace EPiServer.Commerce.Catalog.Linking
{
    public class Relation
    {
        public ContentReference Parent { get; set; }
        public ContentReference Child { get; set; }
    }

    public class EntryRelation : Relation
    {
        public string GroupName { get; set; }
    }

    public class NodeRelation : Relation
    {
        public ContentReference TargetCatalog { get; set; }
    }

    public interface IRelationRepository
    {
        IEnumerable<T> GetChildren<T>(ContentReference parentLink) where T : Relation;
        IEnumerable<T> GetParents<T>(ContentReference childLink) where T : Relation;
        void RemoveRelations(IEnumerable<Relation> relations);
        void UpdateRelations(IEnumerable<Relation> relations);
        void SetNodeParent(ContentReference contentLink, ContentReference newParentLink);
    }
}
