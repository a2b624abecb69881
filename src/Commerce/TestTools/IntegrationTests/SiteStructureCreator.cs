/*
 * Resets the CMS content tree and site definition to a known state between tests. Every child of
 * the root page is deleted except the asset roots, the waste basket and the campaign root. A new
 * start page is then published, and a site definition that points at it is saved. Both steps share
 * one content repository, and deletion runs first so the new start page is not swept away with the
 * old content.
 */
using EPiServer.Commerce.TestTools.ContentData;
using EPiServer.Commerce.Marketing;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using System;
using System.Linq;

namespace EPiServer.Commerce.TestTools.IntegrationTests
{
    public static class SiteStructureCreator
    {
        /// <summary>
        /// Resolved from the service locator when Service is read, so these methods only work once
        /// the container is set up.
        /// </summary>
        static readonly Injected<IContentRepository> _contentRepository;

        /// <summary>
        /// Cleans up starting structure, leaves the asset folders, the waste basket and the campaign root
        /// <para>Should be called before each test to make sure all items created in a test are removed after each test</para>
        /// </summary>
        public static void CreateSiteStructure(string siteName)
        {
            CleanupContent();
            CreateAndSetStartPage(siteName);
        }

        static void CleanupContent()
        {
            var contentToKeep = new ContentReference[]
            {
                SiteDefinition.Current.ContentAssetsRoot,
                SiteDefinition.Current.GlobalAssetsRoot,
                SiteDefinition.Current.SiteAssetsRoot,
                SiteDefinition.Current.WasteBasket,
                SalesCampaignFolder.CampaignRoot
            };

            foreach (var page in _contentRepository.Service
                .GetChildren<IContent>(ContentReference.RootPage)
                .Where(page => !contentToKeep.Contains(page.ContentLink)))
            {
                // The true argument forces the delete, and NoAccess skips access checks, so
                // content that still has references or restricted rights is removed as well.
                _contentRepository.Service.Delete(page.ContentLink, true, AccessLevel.NoAccess);
            }
        }

        static void CreateAndSetStartPage(string siteName)
        {
            var repository = ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>();

            // Any existing definition with this name is deleted first, so each run ends with
            // exactly one definition of that name, pointing at the new start page.
            var site = repository.Get(siteName);
            if (site != null)
            {
                repository.Delete(site.Id);
            }

            var startPage = _contentRepository.Service.GetDefault<StartPage>(ContentReference.RootPage);
            startPage.Name = "Start page";
            ContentReference startPageLink = _contentRepository.Service.Save(startPage, SaveAction.Publish, AccessLevel.NoAccess);

            var siteDefinition = new SiteDefinition
            {
                Name = siteName,
                StartPage = startPageLink.ToReferenceWithoutVersion(),
                SiteUrl = new Uri("http://localhost/")
            };
            // Two hosts are registered: the URL authority (localhost) and the wildcard "*", so
            // requests under any other host name also resolve to this site.
            siteDefinition.Hosts.Add(new HostDefinition { Name = siteDefinition.SiteUrl.Authority });
            siteDefinition.Hosts.Add(new HostDefinition { Name = "*" });

            repository.Save(siteDefinition);
        }
    }
}
