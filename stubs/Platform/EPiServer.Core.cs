// A plain stand-in of the platform's types in the namespace EPiServer.Core, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.DataAccess;
using EPiServer.Security;

namespace EPiServer.Core
{
    public class ContentReference
    {
        public ContentReference(int id, int workId = 0, string providerName = null)
        {
            ID = id;
            WorkID = workId;
            ProviderName = providerName;
        }

        public static ContentReference RootPage { get; set; }

        public int ID { get; }
        public int WorkID { get; }
        public string ProviderName { get; }

        public ContentReference ToReferenceWithoutVersion()
        {
            return new ContentReference(ID, 0, ProviderName);
        }

        public bool CompareToIgnoreWorkID(ContentReference other)
        {
            return other != null && ID == other.ID && ProviderName == other.ProviderName;
        }

        public override bool Equals(object obj)
        {
            return obj is ContentReference other && CompareToIgnoreWorkID(other) && WorkID == other.WorkID;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ID, WorkID, ProviderName);
        }
    }

    public interface IContent
    {
        string Name { get; set; }
        ContentReference ContentLink { get; set; }
        ContentReference ParentLink { get; set; }
    }

    public class BasicContent : IContent
    {
        public string Name { get; set; }
        public ContentReference ContentLink { get; set; }
        public ContentReference ParentLink { get; set; }
    }

    public class ContentFolder : BasicContent
    {
    }

    public class PageData : BasicContent
    {
    }

    public class MediaData : BasicContent
    {
    }

    public interface IContentLanguageAccessor
    {
    }

    public class ContentLanguageAccessor : IContentLanguageAccessor
    {
    }

    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink) where T : IContent;
        bool TryGet<T>(ContentReference contentLink, out T content) where T : IContent;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContent;
        IEnumerable<ContentReference> GetDescendents(ContentReference contentLink);
    }

    public interface IContentRepository : IContentLoader
    {
        T GetDefault<T>(ContentReference parentLink) where T : IContent;
        T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContent;
        ContentReference Save(IContent content, SaveAction action);
        ContentReference Save(IContent content, SaveAction action, AccessLevel access);
        void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access);
    }

    // The platform's content repository and loader, in memory: content is kept by its link, with no versions.
    public class InMemoryContentRepository : IContentRepository
    {
        private readonly Dictionary<ContentReference, IContent> _contents = new Dictionary<ContentReference, IContent>();
        private int _lastId;

        public Func<IContent, ContentReference> NewLinkFor { get; set; }

        public T Get<T>(ContentReference contentLink) where T : IContent
        {
            if (!TryGet(contentLink, out T content))
            {
                // A missing link and content of another type both throw KeyNotFoundException here;
                // the platform throws ContentNotFoundException and TypeMismatchException.
                throw new KeyNotFoundException("Content not found: " + contentLink?.ID);
            }
            return content;
        }

        public bool TryGet<T>(ContentReference contentLink, out T content) where T : IContent
        {
            var found = contentLink != null && _contents.TryGetValue(contentLink.ToReferenceWithoutVersion(), out var item) && item is T;
            content = found ? (T)_contents[contentLink.ToReferenceWithoutVersion()] : default;
            return found;
        }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContent
        {
            return _contents.Values.Where(c => contentLink.CompareToIgnoreWorkID(c.ParentLink)).OfType<T>().ToList();
        }

        public IEnumerable<ContentReference> GetDescendents(ContentReference contentLink)
        {
            return GetChildren<IContent>(contentLink).SelectMany(c => new[] { c.ContentLink }.Concat(GetDescendents(c.ContentLink))).ToList();
        }

        public T GetDefault<T>(ContentReference parentLink) where T : IContent
        {
            return GetDefault<T>(parentLink, null);
        }

        /// <summary>
        /// The language is ignored in this stub.
        /// </summary>
        public T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContent
        {
            var content = (T)Activator.CreateInstance(typeof(T));
            content.ParentLink = parentLink;
            return content;
        }

        public ContentReference Save(IContent content, SaveAction action)
        {
            return Save(content, action, AccessLevel.Read);
        }

        /// <summary>
        /// The save action and access level are ignored here, where the platform checks the access
        /// level and saves or publishes as the action says.
        /// </summary>
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            content.ContentLink ??= NewLinkFor?.Invoke(content) ?? new ContentReference(++_lastId);
            _contents[content.ContentLink.ToReferenceWithoutVersion()] = content;
            return content.ContentLink;
        }

        /// <summary>
        /// forceDelete is ignored, so content is removed even when other content refers to it; the
        /// platform refuses that unless forceDelete is true.
        /// </summary>
        public void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access)
        {
            foreach (var link in GetDescendents(contentLink).Append(contentLink))
            {
                _contents.Remove(link.ToReferenceWithoutVersion());
            }
        }
    }
}
