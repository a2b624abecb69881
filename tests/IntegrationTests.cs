/*
 * Runs the database and initialization helpers against a TDS server started for each test in its
 * own temporary folder, and checks results by reading the committed text out of each database's
 * .mdf file. The constructor starts the server, builds the Cms and Commerce connection strings on
 * the port it reports, and starts the initialization engine with them; Dispose clears the SQL
 * connection pools and then disposes the server. The tests cover commit and rollback, backup and
 * restore, moving and resizing files, upgrade scripts applied in version order, the
 * TestContextInitializer setup steps in sequence, and the site structure creator.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using EPiServer.Commerce.TestTools.Catalog;
using EPiServer.Commerce.TestTools.ContentData;
using EPiServer.Commerce.TestTools.IntegrationTests;
using EPiServer.Core;
using EPiServer.Framework.Initialization;
using EPiServer.Licensing;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Mediachase.BusinessFoundation.Data;
using Microsoft.Data.SqlClient;
using SqlServerStandIn;
using Xunit;

namespace EPiServer.TestTools.Tests
{
    public class IntegrationTests : IDisposable
    {
        /// <summary>
        /// Ends with a slash so tests can append subfolder and file names directly.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
        private readonly TdsServer _server;
        private readonly string _cms;
        private readonly string _commerce;

        public IntegrationTests()
        {
            _server = new TdsServer(_folder + "data", 0);
            _server.Start();
            // Uses the port the server reports after Start; the two strings differ only in the
            // catalog name.
            _cms = $"Data Source=127.0.0.1,{_server.Port};Initial Catalog=Cms;User ID=sa;Password=x;Encrypt=False";
            _commerce = _cms.Replace("Cms", "Commerce");
            InitializationEngine.Start(_cms, _commerce);
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            _server.Dispose();
        }

        private string Committed(string database, string folder = null)
        {
            // Returns the text before the first zero byte of the database's .mdf file, read from
            // the data folder unless another folder is given; the assertions compare it with the
            // committed statements.
            return Encoding.UTF8.GetString(File.ReadAllBytes((folder ?? _folder + "data/") + database + ".mdf")).Split('\0')[0];
        }

        private static void Run(Database database, string text, bool isCms = false)
        {
            database.CreateCommand(text, isCms).ExecuteNonQuery();
        }

        /// <summary>
        /// Writes each script into a new, uniquely named folder and returns that folder, so each
        /// upgrade run sees only its own scripts.
        /// </summary>
        private string Scripts(params (string name, string text)[] scripts)
        {
            var folder = Directory.CreateDirectory(_folder + "app/" + Guid.NewGuid().ToString("N")).FullName;
            foreach (var (name, text) in scripts)
            {
                File.WriteAllText(Path.Combine(folder, name), text);
            }
            return folder;
        }

        [Fact]
        public void Database_CommitsOrRollsBackTransactions()
        {
            var database = new Database(_cms, _commerce);
            // Run with isCms true targets Cms; the final check shows this insert and the manual
            // one committed, but not the rolled-back one.
            Assert.True(database.Execute(() => { Run(database, "insert committed", true); return true; }, true, true));
            database.BeginTransaction(true);
            Run(database, "insert rolled back", true);
            database.RollbackTransaction();
            database.BeginTransaction(true);
            Run(database, "insert manual", true);
            database.CommitTransaction();
            database.CloseConnection();

            // A failing batch surfaces as SqlException, drops the connection so Connection is null
            // afterwards, and leaves the earlier insert uncommitted.
            Assert.Throws<SqlException>(() => database.Execute(() => { Run(database, "insert failed"); Run(database, "USE [Missing]"); return true; }, true, false));
            Assert.Null(database.Connection);
            // With the first flag false the insert is not committed, so Commerce is still empty
            // after Dispose.
            database.Execute(() => { Run(database, "insert disposed"); return true; }, false, false);
            database.Dispose();

            Assert.Equal("insert committed\ninsert manual\n", Committed("Cms"));
            Assert.Equal(string.Empty, Committed("Commerce"));
        }

        [Fact]
        public void Database_BacksUpRestoresAndDeletesBackups()
        {
            var database = new Database(_cms, _commerce);
            database.Execute(() => { Run(database, "insert before", true); return true; }, true, true);
            database.CloseConnection();
            // The backup holds only the first insert, so RestoreFromBackup below brings Cms back
            // to that state.
            database.CreateBackup(_folder + "backup");
            database.Execute(() => { Run(database, "insert after", true); return true; }, true, true);
            database.CloseConnection();

            database.RestoreFromBackup();
            Assert.Equal("insert before\n", Committed("Cms"));
            database.Execute(() => { Run(database, "insert after"); return true; }, true, false);
            database.CloseConnection();
            // Restoring from explicit backup file paths, named as CreateBackup wrote them, also
            // discards the later Commerce insert.
            Database.RestoreFromBackupWithRetries(_folder + "backup\\Commerce.bak", _folder + "backup\\Cms.bak");
            Assert.Equal(string.Empty, Committed("Commerce"));

            database.DeleteBackup();
            // DeleteBackup removes both backup files.
            Assert.False(File.Exists(_folder + "backup\\Cms.bak") || File.Exists(_folder + "backup\\Commerce.bak"));
        }

        [Fact]
        public void Database_MovesAndResizesDatabases()
        {
            var database = new Database(_cms, _commerce);
            database.Execute(() => { Run(database, "insert moved"); return true; }, true, false);
            database.CloseConnection();
            Directory.CreateDirectory(_folder + "moved");
            // After the move the Commerce file is gone from the data folder, and its contents are
            // readable in the moved folder.
            database.MoveDatabases(_folder + "moved/");
            // Resizing sets both the data file and the log file to 200 MiB, which is 209,715,200
            // bytes.
            Database.ResizeDatabase(database.EcfDbInfo);

            Assert.False(File.Exists(_folder + "data/Commerce.mdf"));
            Assert.Equal("insert moved\n", Committed("Commerce", _folder + "moved/"));
            Assert.Equal(200 * 1024 * 1024, new FileInfo(_folder + "moved/Commerce_log.ldf").Length);
            Assert.Equal(200 * 1024 * 1024, new FileInfo(_folder + "moved/Commerce.mdf").Length);
        }

        [Fact]
        public void ApplyUpgradeScripts_RunsScriptsInVersionOrderInOneTransaction()
        {
            var database = new Database(_cms, _commerce);
            // Plain string order would put 1.10.0 before 1.2.0, yet the result reads a, b, then c,
            // so scripts run by version; the go line splits 1.2.0.sql into two batches.
            database.ApplyUpgradeScripts(Scripts(("1.10.0.sql", "insert c"), ("1.2.0.sql", "insert a\ngo\ninsert b\n")), "");
            // A subfolder name that does not exist applies nothing.
            database.ApplyUpgradeScripts(_folder, "missing");
            Assert.Equal("insert a\r\n\ninsert b\r\n\ninsert c\r\n\n", Committed("Commerce"));

            // The USE batch fails after insert d ran in the same script, and the check below shows
            // insert d was not committed, so all batches share one transaction.
            Assert.Throws<SqlException>(() => database.ApplyUpgradeScripts(Scripts(("2.0.sql", "insert d\nGO\nUSE [Missing]")), ""));
            // A file name that is not a version, such as latest.sql, raises ArgumentException.
            Assert.Throws<ArgumentException>(() => database.ApplyUpgradeScripts(Scripts(("latest.sql", "insert e")), ""));
            SqlConnection.ClearAllPools();
            Assert.DoesNotContain("insert d", Committed("Commerce"));
        }

        /// <summary>
        /// Exposes the base class's Database to the test and passes fixed arguments to the base
        /// constructor.
        /// </summary>
        private class Initializer : TestContextInitializer
        {
            public Initializer(string path, string cms, string commerce)
                : base(path, null, cms, commerce, "EcfSqlConnection")
            {
            }

            public Database UsedDatabase => Database;
        }

        [Fact]
        public void TestContextInitializer_RunsTheSetupSteps()
        {
            // The app folder gets a native.dll that is not an assembly, next to copies of every
            // assembly in the test output, and loading must still bring in all the real assemblies
            // without throwing.
            var app = Scripts(("native.dll", "not an assembly"));
            foreach (var assembly in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                File.Copy(assembly, Path.Combine(app, Path.GetFileName(assembly)));
            }
            // Upgrade scripts are picked up from this folder under the application path; its one
            // script inserts upgrade into Commerce.
            Directory.CreateDirectory(Path.Combine(app, @"MSBuild\NuGetResources\EPiServer.Commerce.Core\epiupdates_commerce\sql\"));
            File.WriteAllText(Path.Combine(app, @"MSBuild\NuGetResources\EPiServer.Commerce.Core\epiupdates_commerce\sql\", "1.0.sql"), "insert upgrade");
            var initializer = new Initializer(app, _cms, _commerce);

            initializer.LoadAllAssembliesInFolder();
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToList();
            Assert.All(Directory.GetFiles(AppContext.BaseDirectory, "*.dll"), f => Assert.Contains(Path.GetFileNameWithoutExtension(f), loaded));
            // The folder holds only assemblies and scripts, and EnsureLicence throws
            // LicenseException for it.
            Assert.Throws<LicenseException>(() => initializer.EnsureLicence(app));

            // After UnInitialize, InitializeDatabase applies the upgrade script to Commerce.
            initializer.UnInitialize();
            initializer.InitializeDatabase();
            Assert.Equal("insert upgrade\r\n\n", Committed("Commerce"));
            // A RAM disk folder that does not exist is ignored and ApplicationPath stays the app
            // folder; an existing one becomes ApplicationPath and the database files are moved
            // into it.
            initializer.UseRamDisk(_folder + "missing/");
            Assert.Equal(app, initializer.ApplicationPath);
            Directory.CreateDirectory(_folder + "ram");
            initializer.UseRamDisk(_folder + "ram/");
            Assert.Equal(_folder + "ram/", initializer.ApplicationPath);
            Assert.Equal("insert upgrade\r\n\n", Committed("Commerce", _folder + "ram/"));
            initializer.ResizeDatabase();
            Assert.Equal(200 * 1024 * 1024, new FileInfo(_folder + "ram/Cms.mdf").Length);
            // The backup file lands in the RAM folder, and InitializeWorkingDirectory removes it
            // again.
            initializer.CreateDatabaseBackup();
            Assert.True(File.Exists(_folder + "ram/\\Commerce.bak"));
            initializer.InitializeWorkingDirectory();
            Assert.False(File.Exists(_folder + "ram/\\Commerce.bak"));

            // These steps run in order: the ECF context on the Commerce connection, then catalog
            // content giving a default variation id above 0, then the site named
            // IntegrationTestSite.
            initializer.InitalizeEcfContext();
            Assert.Equal(_commerce, DataContext.Current.ConnectionString);
            initializer.InitializeContent();
            Assert.True(CatalogTestHelper.DefaultVariationId > 0);
            initializer.InitializeSiteStructure();
            Assert.NotNull(ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>().Get("IntegrationTestSite"));
            initializer.CreateDatabaseBackup();
            // UnInitialize clears DataContext.Current and deletes the backup made just before it.
            initializer.UnInitialize();
            Assert.Null(DataContext.Current);
            Assert.False(File.Exists(_folder + "ram/\\Commerce.bak"));
        }

        [Fact]
        public void SiteStructureCreator_LeavesOneStartPageAndSite()
        {
            var contents = ServiceLocator.Current.GetInstance<IContentRepository>();
            // An older start page is created under root first, and kept records every other root
            // child, so the check below sees only what the creator leaves.
            var old = contents.Save(new StartPage { Name = "Old", ParentLink = ContentReference.RootPage }, EPiServer.DataAccess.SaveAction.Publish);
            var kept = contents.GetChildren<IContent>(ContentReference.RootPage).Select(c => c.ContentLink).Where(l => l != old).ToList();

            SiteStructureCreator.CreateSiteStructure("Site");
            // Running twice must still leave exactly one new start page, so earlier start pages do
            // not pile up.
            SiteStructureCreator.CreateSiteStructure("Site");

            var children = contents.GetChildren<IContent>(ContentReference.RootPage).ToList();
            var startPage = Assert.IsType<StartPage>(Assert.Single(children, c => !kept.Contains(c.ContentLink)));
            var site = ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>().List().Single(s => s.Name == "Site");
            // The site points at that start page and uses the localhost root URL, with localhost
            // followed by the wildcard as its hosts.
            Assert.Equal((startPage.ContentLink, new Uri("http://localhost/")), (site.StartPage, site.SiteUrl));
            Assert.Equal(new[] { "localhost", "*" }, site.Hosts.Select(h => h.Name));
        }
    }
}
