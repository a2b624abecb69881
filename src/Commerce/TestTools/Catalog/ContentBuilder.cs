/*
 * Creates catalog content of a requested type under a parent through the content repository,
 * optionally saving it. CreateContent takes the repository's default instance, in a given culture
 * or without one. It gives the instance a random GUID name and applies the caller's customization.
 * CreateAndSaveContent builds on that: it sets StartPublish, saves, and reloads the stored item.
 */
using System;
using System.Globalization;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Catalog.Provider.Internal;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;

namespace EPiServer.Commerce.TestTools.Catalog
{
    [ServiceConfiguration]
    public class ContentBuilder
    {
        private readonly IContentRepository _contentRepository;
        public ContentBuilder(IContentRepository contentRepository,
            ReferenceConverter referenceConverter)
        {
            _contentRepository = contentRepository;
        }

        public T CreateContent<T>(ContentReference parentLink, CultureInfo cultureInfo, Action<T> customization = null)
            where T : CatalogContentBase
        {
            // A null culture selects the overload that takes no culture.
            var content = cultureInfo == null
                ? _contentRepository.GetDefault<T>(parentLink)
                : _contentRepository.GetDefault<T>(parentLink, cultureInfo);
            // The name is assigned before customization, so a customization can still replace it.
            content.Name = Guid.NewGuid().ToString();
            customization?.Invoke(content);

            return content;
        }

        public T CreateAndSaveContent<T>(ContentReference parentLink, Action<T> customization = null,
            SaveAction saveAction = SaveAction.Save) where T : CatalogContentBase
        {
            return CreateAndSaveContent(parentLink, null, customization, saveAction);
        }

        public T CreateAndSaveContent<T>(ContentReference parentLink, CultureInfo cultureInfo, Action<T> customization = null,
         SaveAction saveAction = SaveAction.Save) where T : CatalogContentBase
        {
            var content = CreateContent(parentLink, cultureInfo, customization);
            if (saveAction.GetPrimaryAction() == SaveAction.Publish)
            {
                // When publishing, a StartPublish supplied by the customization is kept; only a
                // missing one is filled with a date a week back.
                content.StartPublish ??= DateTime.UtcNow.AddDays(-7);
            }
            else
            {
                // This makes sure content is not accidentally published during tests
                content.StartPublish = DateTime.UtcNow.AddDays(-7);
            }
            // NoAccess is passed as the required access level, so the save demands no rights from
            // the current user.
            var contentLink = _contentRepository.Save(content, saveAction, AccessLevel.NoAccess);
            // Returns the stored item instead of the in-memory instance, so the caller gets the
            // saved state under the new content link.
            return _contentRepository.Get<T>(contentLink);
        }
    }
}
