/*
 * Test implementation of IWebHostingEnvironment whose unset paths fall back to the working
 * directory and "/". Auto installs an instance as the static WebHostingEnvironment.Instance and
 * Dispose puts the previous one back; an instance made with the public constructor is never
 * installed, so disposing it does nothing.
 */
using System;
using EPiServer.Web;

namespace EPiServer.TestTools
{
    /// <summary>
    /// Dummy implementation of <see cref="IWebHostingEnvironment"/> that may be used in unit tests.
    /// </summary>
    internal class UnitTestWebHostingEnvironment : IWebHostingEnvironment, IDisposable
    {
        private string _webRootVirtualPath;
        private IWebHostingEnvironment _originalHostingEnvironment;
        private bool _installed;
        private string _webRootPath;

        public UnitTestWebHostingEnvironment() { }

        public static UnitTestWebHostingEnvironment Auto(string webRootVirtualPath = null)
        {
            var environment = new UnitTestWebHostingEnvironment
            {
                WebRootVirtualPath = webRootVirtualPath,
                _originalHostingEnvironment = WebHostingEnvironment.Instance,
                _installed = true
            };
            // Nested Auto scopes each restore what was current when they were created, so they
            // must be disposed in reverse order.
            WebHostingEnvironment.Instance = environment;
            return environment;
        }

        public void Dispose()
        {
            if (_installed)
            {
                WebHostingEnvironment.Instance = _originalHostingEnvironment;
                _originalHostingEnvironment = null;
                _installed = false;
            }
        }

        public virtual string WebRootPath
        {
            // The working directory is read at each access, so changing it during a test changes
            // the result.
            get { return _webRootPath ?? System.Environment.CurrentDirectory; }
            set { _webRootPath = value; }
        }

        /// <summary>
        /// Get or set web root virtual path. Defaults to "/"
        /// </summary>
        public virtual string WebRootVirtualPath
        {
            get { return _webRootVirtualPath ?? "/"; }
            set { _webRootVirtualPath = value; }
        }
    }
}
