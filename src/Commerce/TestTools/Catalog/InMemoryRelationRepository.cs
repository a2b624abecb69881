using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class InMemoryRelationRepository : IRelationRepository
    {
        private readonly IList<Relation> _relations = new List<Relation>();

        public IEnumerable<T> GetChildren<T>(ContentReference parentLink) where T : Relation
        {
            return _relations.OfType<T>().Where(r => parentLink.CompareToIgnoreWorkID(r.Parent));
        }

        public IEnumerable<T> GetParents<T>(ContentReference childLink) where T : Relation
        {
            return _relations.OfType<T>().Where(r => childLink.CompareToIgnoreWorkID(r.Child));
        }

        /// <summary>
        /// Relations with no stored match are skipped silently. Each incoming relation removes at
        /// most one stored relation.
        /// </summary>
        public void RemoveRelations(IEnumerable<Relation> relations)
        {
            foreach (var relation in relations)
            {
                var match = GetMatch(relation);
                if (match != null)
                {
                    _relations.Remove(match);
                }
            }
        }

        /// <summary>
        /// Removing the match before adding keeps one stored copy per matching key. For example,
        /// updating an entry relation with the same parent, child and group replaces it rather than
        /// duplicating it.
        /// </summary>
        public void UpdateRelations(IEnumerable<Relation> relations)
        {
            foreach (var relation in relations)
            {
                var match = GetMatch(relation);
                if (match != null)
                {
                    _relations.Remove(match);
                }

                _relations.Add(relation);
            }
        }

        public void SetNodeParent(ContentReference contentLink, ContentReference newParentLink)
        {
            throw new System.NotSupportedException();
        }

        private Relation GetMatch(Relation relation)
        {
            // The cast gives both lookups a common type for the ?? operator. Each lookup returns
            // null unless the relation has its type.
            return (Relation)GetMatchingEntryRelation(relation) ?? GetMatchingNodeRelation(relation);
        }

        private EntryRelation GetMatchingEntryRelation(Relation relation)
        {
            if (!(relation is EntryRelation entryRelation))
            {
                return null;
            }

            return _relations.OfType<EntryRelation>().FirstOrDefault(
                x => x.Parent.CompareToIgnoreWorkID(entryRelation.Parent)
                    && x.Child.CompareToIgnoreWorkID(entryRelation.Child)
                    && string.Equals(x.GroupName, entryRelation.GroupName));
        }

        private NodeRelation GetMatchingNodeRelation(Relation relation)
        {
            if (!(relation is NodeRelation nodeRelation))
            {
                return null;
            }

            return _relations.OfType<NodeRelation>().FirstOrDefault(
                x => x.Parent.CompareToIgnoreWorkID(nodeRelation.Parent)
                    && x.Child.CompareToIgnoreWorkID(nodeRelation.Child)
                    && x.TargetCatalog.CompareToIgnoreWorkID(nodeRelation.TargetCatalog));
        }
    }
}
