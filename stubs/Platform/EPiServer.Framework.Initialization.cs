// A plain stand-in of the platform's start-up, in the namespace EPiServer.Framework.Initialization.
using System;
using System.Linq;
using System.Reflection;
using EPiServer.Commerce;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Commerce.Marketing;
using EPiServer.Commerce.Order;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Mediachase.Commerce;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Core.Features;
using Mediachase.Commerce.InventoryService;
using Mediachase.Commerce.Markets;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Dto;
using Mediachase.Commerce.Pricing;
using Mediachase.Data.Provider;
using Mediachase.MetaDataPlus;
using Mediachase.MetaDataPlus.Configurator;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Framework.Initialization
{
    public static class InitializationEngine
    {
        // Does what the platform's start-up does: builds the services, registers the classes of the loaded
        // assemblies that carry [ServiceConfiguration], and seeds what a fresh platform database holds.
        // Calling it again starts afresh.
        public static void Start(string cmsConnectionString = null, string commerceConnectionString = null)
        {
            var contents = new InMemoryContentRepository();
            var catalog = new InMemoryCatalogSystem(contents);
            var markets = new InMemoryMarketService();
            var prices = new InMemoryPriceService();
            var paymentMethods = new PaymentMethodDto();
            // The connection strings are only stored here; no database is opened, unlike the
            // platform, which connects to both.
            var services = new ServiceCollection()
                .AddSingleton<IContentRepository>(contents)
                .AddSingleton<IContentLoader>(contents)
                .AddSingleton<ICatalogSystem>(catalog)
                .AddSingleton<IRelationRepository>(catalog)
                .AddSingleton(catalog.ReferenceConverter)
                .AddSingleton<IMarketService>(markets)
                .AddSingleton<ICurrentMarket>(markets)
                .AddSingleton<IPriceService>(prices)
                .AddSingleton<IPriceDetailService>(prices)
                .AddSingleton<IInventoryService, InMemoryInventoryService>()
                .AddSingleton<IFeatureSwitch, FeatureSwitch>()
                .AddSingleton<IOrderGroupCalculator, OrderGroupCalculator>()
                .AddSingleton<IContentLanguageAccessor, ContentLanguageAccessor>()
                .AddSingleton<ISiteDefinitionRepository, InMemorySiteDefinitionRepository>()
                .AddSingleton<IConnectionStringHandler>(new ConnectionStringHandler
                {
                    Cms = new ConnectionStringOptions { ConnectionString = cmsConnectionString },
                    Commerce = new ConnectionStringOptions { ConnectionString = commerceConnectionString }
                })
                .AddSingleton(new OrderContext())
                .AddSingleton(paymentMethods)
                .AddSingleton(new ShippingMethodDto());
            var pluginTypes = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(InitializationEngine).Assembly.GetName().Name))
                .SelectMany(a => a.GetTypes());
            // One instance of each class per start-up, whichever of its services is asked for.
            foreach (var type in pluginTypes.Where(t => t.IsDefined(typeof(ServiceConfigurationAttribute))))
            {
                // The platform gives each class the lifecycle its attribute names, transient by
                // default; this stub makes every one a singleton.
                services.AddSingleton(type);
                foreach (var serviceType in type.GetCustomAttributes<ServiceConfigurationAttribute>().Select(c => c.ServiceType).Where(s => s != null))
                {
                    services.AddSingleton(serviceType, provider => provider.GetService(type));
                }
            }
            ServiceLocator.Current = services.BuildServiceProvider();

            MetaDataContext.Instance = new MetaDataContext();
            foreach (var metaClassName in new[] { "DefaultMetadataClass", "CatalogNodeEx" })
            {
                var metaClass = new MetaClass(MetaDataContext.Instance, metaClassName);
                metaClass.AddField(MetaField.Create(MetaDataContext.Instance, "Mediachase.Commerce.Catalog", "DisplayName", "Display name", "Display name", MetaDataType.ShortString, 255, true, true, true, false));
                metaClass.AddField(MetaField.Create(MetaDataContext.Instance, "Mediachase.Commerce.Catalog", "Description", "Description", "Description", MetaDataType.LongString, 0, true, true, true, false));
            }

            ContentReference.RootPage = contents.Save(new PageData { Name = "Root" }, SaveAction.Publish);
            SiteDefinition.Current = new SiteDefinition
            {
                WasteBasket = SaveFolder(contents, "Recycle Bin"),
                ContentAssetsRoot = SaveFolder(contents, "Content Assets"),
                GlobalAssetsRoot = SaveFolder(contents, "For All Sites")
            };
            SiteDefinition.Current.SiteAssetsRoot = SiteDefinition.Current.GlobalAssetsRoot;
            SalesCampaignFolder.CampaignRoot = SaveFolder(contents, "SysCampaignRoot");

            markets.CreateMarket(new MarketImpl(MarketId.Default) { DefaultCurrency = Currency.USD, MarketName = "Default Market" });
            var payByPhone = paymentMethods.PaymentMethod.NewPaymentMethodRow();
            // Seeded with the same id at every start-up, as a database keeps its seeded rows' ids.
            payByPhone.PaymentMethodId = new Guid("5E1C0A52-8C55-4D3B-9A4E-4F1B6E1D2C01");
            payByPhone.Name = "Pay By Phone";
            paymentMethods.PaymentMethod.AddPaymentMethodRow(payByPhone);
        }

        private static ContentReference SaveFolder(IContentRepository contents, string name)
        {
            return contents.Save(new ContentFolder { Name = name, ParentLink = ContentReference.RootPage }, SaveAction.Publish);
        }
    }
}
