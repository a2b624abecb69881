// A plain stand-in of the platform's types in the namespace EPiServer.Web, written from how src/ uses them.
namespace EPiServer.Web
{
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
