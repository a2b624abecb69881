// A plain stand-in of the platform's types in the namespace EPiServer.Web, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EPiServer.Core;

namespace EPiServer.Web
{
    public static class VirtualPathUtilityEx
    {
        public static string RebasePhysicalPath(string path)
        {
            // Only the [appDataPath] token and backslashes change here, and a relative path stays
            // relative, unlike the platform, which roots it at the application's path.
            return path.Replace("[appDataPath]", Path.Combine(AppContext.BaseDirectory, "App_Data")).Replace('\\', Path.DirectorySeparatorChar);
        }
    }

    public interface IWebHostingEnvironment
    {
        string WebRootPath { get; set; }
        string WebRootVirtualPath { get; set; }
    }

    public static class WebHostingEnvironment
    {
        public static IWebHostingEnvironment Instance { get; set; }
    }

    public class HostDefinition
    {
        public string Name { get; set; }
    }

    public class SiteDefinition
    {
        public static SiteDefinition Current { get; set; }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public Uri SiteUrl { get; set; }
        public ContentReference StartPage { get; set; }
        public ContentReference ContentAssetsRoot { get; set; }
        public ContentReference GlobalAssetsRoot { get; set; }
        public ContentReference SiteAssetsRoot { get; set; }
        public ContentReference WasteBasket { get; set; }
        public IList<HostDefinition> Hosts { get; } = new List<HostDefinition>();
    }

    public interface ISiteDefinitionRepository
    {
        IEnumerable<SiteDefinition> List();
        SiteDefinition Get(string name);
        void Save(SiteDefinition siteDefinition);
        void Delete(Guid id);
    }

    // The platform's site definitions in memory; a saved definition without an id gets one.
    public class InMemorySiteDefinitionRepository : ISiteDefinitionRepository
    {
        private readonly List<SiteDefinition> _sites = new List<SiteDefinition>();

        public IEnumerable<SiteDefinition> List()
        {
            return _sites.ToList();
        }

        public SiteDefinition Get(string name)
        {
            return _sites.FirstOrDefault(s => s.Name == name);
        }

        public void Save(SiteDefinition siteDefinition)
        {
            Delete(siteDefinition.Id);
            siteDefinition.Id = siteDefinition.Id == Guid.Empty ? Guid.NewGuid() : siteDefinition.Id;
            _sites.Add(siteDefinition);
        }

        public void Delete(Guid id)
        {
            _sites.RemoveAll(s => s.Id == id);
        }
    }
}
