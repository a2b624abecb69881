/*
 * Checks that CultureScope, UserScope and UnitTestWebHostingEnvironment.Auto each change ambient
 * state on creation and put back what was there before when disposed. The content language lives
 * in ContextCache under EPiServer:ContentLanguage, so the culture test installs a TestContextCache
 * before setting anything.
 */
using System.Globalization;
using System.Threading;
using EPiServer.Framework;
using EPiServer.Framework.TestTools;
using EPiServer.TestTools;
using EPiServer.Web;
using Xunit;

namespace EPiServer.TestTools.Tests
{
    public class ScopeTests
    {
        [Fact]
        public void CultureScope_SetsCulturesInsideAndRestoresThemOnDispose()
        {
            ContextCache.Current = new TestContextCache();
            ContextCache.Current["EPiServer:ContentLanguage"] = CultureInfo.GetCultureInfo("en");
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");

            // The first argument sets the content language, and the second sets both thread
            // cultures.
            using (new CultureScope("sv", "de-DE"))
            {
                Assert.Equal("sv", ((CultureInfo)ContextCache.Current["EPiServer:ContentLanguage"]).Name);
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            }

            Assert.Equal("en", ((CultureInfo)ContextCache.Current["EPiServer:ContentLanguage"]).Name);
            Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);
            Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);

            // A null prior language is restored as null rather than being replaced by the scope's
            // value.
            ContextCache.Current["EPiServer:ContentLanguage"] = null;
            new CultureScope("sv").Dispose();
            Assert.Null(ContextCache.Current["EPiServer:ContentLanguage"]);
        }

        [Fact]
        public void UserScope_SetsPrincipalAndRestoresTheOneBefore()
        {
            var before = Thread.CurrentPrincipal;
            // Each scope is disposed before the next one starts, and the assertion after the last
            // shows the original principal came back.
            using (UserScope.Anonymous())
            {
                Assert.Equal(string.Empty, Thread.CurrentPrincipal.Identity.Name);
                Assert.False(Thread.CurrentPrincipal.Identity.IsAuthenticated);
            }
            using (UserScope.Authenticated())
            {
                Assert.Equal("TestUser", Thread.CurrentPrincipal.Identity.Name);
                Assert.True(Thread.CurrentPrincipal.Identity.IsAuthenticated);
            }
            using (UserScope.Administrator())
            {
                Assert.Equal("Administrator", Thread.CurrentPrincipal.Identity.Name);
                Assert.True(Thread.CurrentPrincipal.IsInRole("WebAdmins") && Thread.CurrentPrincipal.IsInRole("Administrators"));
            }
            // The roles constructor signs in TestUser with the given role.
            using (new UserScope(new[] { "Role" }))
            {
                Assert.Equal("TestUser", Thread.CurrentPrincipal.Identity.Name);
                Assert.True(Thread.CurrentPrincipal.IsInRole("Role"));
            }
            Assert.Same(before, Thread.CurrentPrincipal);
        }

        [Fact]
        public void UnitTestWebHostingEnvironment_AutoReplacesInstanceUntilDisposed()
        {
            var former = new UnitTestWebHostingEnvironment();
            WebHostingEnvironment.Instance = former;

            using (var environment = UnitTestWebHostingEnvironment.Auto())
            {
                Assert.Same(environment, WebHostingEnvironment.Instance);
            }

            Assert.Same(former, WebHostingEnvironment.Instance);
            WebHostingEnvironment.Instance = null;
            // With no instance set before, disposing restores null.
            var disposed = UnitTestWebHostingEnvironment.Auto();
            disposed.Dispose();
            Assert.Null(WebHostingEnvironment.Instance);
            // A second Dispose leaves the instance set in between alone, so restoring happens only
            // once.
            WebHostingEnvironment.Instance = former;
            disposed.Dispose();
            Assert.Same(former, WebHostingEnvironment.Instance);
        }
    }
}
