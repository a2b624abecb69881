/*
 * Drives integration test setup through overridable steps. These load assemblies from the
 * application folder, check for a licence file, build a Database from the two connection strings
 * and apply the Commerce upgrade scripts. Further steps optionally move the databases to a RAM
 * disk, create and delete backups, set the Commerce data context and rebuild the site structure.
 * Database is created only by InitializeDatabase, so UseRamDisk, CreateDatabaseBackup,
 * ResizeDatabase and InitializeWorkingDirectory need it to have run first. UseRamDisk also
 * rewrites ApplicationPath, and later steps that use the path then work in the RAM disk folder.
 */
using EPiServer.Commerce.TestTools.Catalog;
using EPiServer.Licensing;
using Mediachase.BusinessFoundation.Data;
using Mediachase.Commerce.Orders;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace EPiServer.Commerce.TestTools.IntegrationTests
{
    public class TestContextInitializer
    {
        protected Database Database { get; private set; }

        public string ApplicationPath { get; private set; }

        public string ApplicationConfigPath { get; private set; }

        public string CmsConnectionString { get; private set; }

        public string CommerceConnectionString { get; private set; }

        public string CommerceConnectionName { get; private set; }

        public TestContextInitializer(string applicationPath, string applicationConfigPath, string cmsConnectionString,
            string commerceConnectionString, string commerceConnectionName)
        {
            ApplicationPath = applicationPath;
            ApplicationConfigPath = applicationConfigPath;
            CmsConnectionString = cmsConnectionString;
            CommerceConnectionString = commerceConnectionString;
            CommerceConnectionName = commerceConnectionName;
        }

        public virtual void LoadAllAssembliesInFolder()
        {
            // Full names of the assemblies already in the domain, compared case-insensitively, so
            // those DLLs are skipped before any load is attempted.
            var loadedAssemblies = new HashSet<string>(
                AppDomain.CurrentDomain.GetAssemblies().Select(a => a.FullName),
                StringComparer.OrdinalIgnoreCase);
            // Files are processed in parallel; the set is only read inside the loop, never
            // written.
            Parallel.ForEach(Directory.GetFileSystemEntries(ApplicationPath, "*.dll"),
                (file) =>
                {
                    try
                    {
                        AssemblyName aname = AssemblyName.GetAssemblyName(file);
                        if (loadedAssemblies.Contains(aname.FullName))
                        {
                            return;
                        }

                        // Both caught exceptions are ignored, so one file that cannot be loaded
                        // does not abort the loop for the others.
                        Assembly.Load(aname);
                    }
                    catch (FileLoadException)
                    {
                        // Already loaded
                    }
                    catch (BadImageFormatException)
                    {
                        // Unmanaged DLL
                    }
                });
        }

        public virtual void EnsureLicence(string applicationPath)
        {
            // Only the file's existence under the given path is checked; its content is not read
            // here.
            var testsLicenseFileInTestRootFolder = Path.Combine(applicationPath, "License.config");
            if (File.Exists(testsLicenseFileInTestRootFolder))
            {
                return;
            }
            else
            {
                var message = "You need to have a Licence.config to run these integration tests. Put a License.config in the project root and it will be copied when the project is built.";
                throw new LicenseException(message);
            }
        }

        public virtual void InitializeContent()
        {
            CatalogTestHelper.Initialize();
        }

        public virtual void UseRamDisk(string ramDiskPath)
        {
            // If the folder does not exist, nothing changes and the databases and ApplicationPath
            // stay where they were.
            if (Directory.Exists(ramDiskPath))
            {
                Database.MoveDatabases(ramDiskPath);
                // From here on, CreateDatabaseBackup and other steps that use ApplicationPath work
                // in the RAM disk folder.
                ApplicationPath = ramDiskPath;
            }
        }

        public virtual void InitializeDatabase()
        {
            Database = new Database(CmsConnectionString, CommerceConnectionString);
            // Apply ECF upgrade scripts from nuget packages, because these are the base databases for schema truth.
            Database.ApplyUpgradeScripts(ApplicationPath, @"MSBuild\NuGetResources\EPiServer.Commerce.Core\epiupdates_commerce\sql\", false);
        }

        public virtual void InitalizeEcfContext()
        {
            // Sets the ambient Business Foundation data context for the Commerce database;
            // UnInitialize disposes and clears it.
            DataContext.Current = new DataContext(CommerceConnectionString);
            // Reading OrderContext.Current makes it get created during initialization; the value
            // itself is discarded.
            _ = OrderContext.Current;
        }

        public virtual void InitializeSiteStructure()
        {
            SiteStructureCreator.CreateSiteStructure("IntegrationTestSite");
        }

        public virtual void CreateDatabaseBackup()
        {
            Database.CreateBackup(ApplicationPath);
        }

        public virtual void ResizeDatabase()
        {
            // Both the CMS and the Commerce database described by the Database instance are
            // resized, one after the other.
            Database.ResizeDatabase(Database.CmsDbInfo);
            Database.ResizeDatabase(Database.EcfDbInfo);
        }

        public virtual void InitializeWorkingDirectory()
        {
            Database.DeleteBackup();
        }

        public virtual void UnInitialize()
        {
            // Every failure is swallowed, including the one raised when Database was never
            // created, so teardown never throws.
            try
            {
                if (DataContext.Current != null)
                {
                    DataContext.Current.Dispose();
                    // Cleared after disposal so that later code does not pick up a disposed
                    // context.
                    DataContext.Current = null;
                }

                Database.DeleteBackup();
            }
            catch { }
        }
    }
}
