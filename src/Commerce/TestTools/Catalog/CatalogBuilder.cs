/*
 * Builds a catalog for tests: CreateCatalog fills a new CatalogDto with one catalog row and a
 * language row per extra language, then saves it through the catalog system. CatalogId and
 * CatalogRow read the first catalog row back.
 */
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using System.Linq;

namespace EPiServer.Commerce.TestTools.Catalog
{
    public class CatalogBuilder
    {
        private readonly ICatalogSystem _catalogSystem;

        public CatalogBuilder()
        {
            _catalogSystem = ServiceLocator.Current.GetInstance<ICatalogSystem>();
        }

        /// <summary>
        /// Null until CreateCatalog runs, so CatalogId and CatalogRow throw a
        /// NullReferenceException before then.
        /// </summary>
        public CatalogDto Catalog { get; private set; }

        public int CatalogId
        {
            // Returns 0 when the data set holds no catalog rows, and the first row's id otherwise.
            get { return Catalog.Catalog.Count > 0 ? Catalog.Catalog.First().CatalogId : 0; }
        }

        public CatalogDto.CatalogRow CatalogRow
        {
            get { return Catalog.Catalog.Count > 0 ? Catalog.Catalog.First() : null; }
        }

        public CatalogBuilder CreateCatalog(string name, int sortOrder, string defaultCurrency = "eur", string weightBase = "kgs", string defaultLanguage = "en" , string lengthBase = "cm", params string[] languages)
        {
            Catalog = new CatalogDto();
            Catalog.Catalog.ImportRow(DefaultObjects.CreateCatalogRow(name, sortOrder, defaultCurrency, weightBase, defaultLanguage, lengthBase));

            foreach (var language in languages)
            {
                // Each language row is tied to the id held by the first catalog row at this point,
                // before SaveCatalog runs.
                Catalog.CatalogLanguage.ImportRow(DefaultObjects.CreateCatalogLanguageRow(Catalog.Catalog.First().CatalogId, language));
            }

            _catalogSystem.SaveCatalog(Catalog);

            return this;
        }
    }
}
