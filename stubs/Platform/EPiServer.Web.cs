// A plain stand-in of the platform's types in the namespace EPiServer.Web, written from how src/ uses them.
namespace EPiServer.Web
{
    public static class VirtualPathUtilityEx
    {
        public static string RebasePhysicalPath(string path)
        {
            return path.Replace("[appDataPath]", System.IO.Path.Combine(System.AppContext.BaseDirectory, "App_Data")).Replace('\\', System.IO.Path.DirectorySeparatorChar);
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
}
