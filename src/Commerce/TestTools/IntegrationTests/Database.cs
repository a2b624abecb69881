/*
 * Wraps the CMS and Commerce SQL Server databases used by integration tests. One shared connection
 * and transaction serve Execute, CreateCommand and the upgrade-script runner, while static helpers
 * open their own short-lived connections to back up, restore, move and resize databases. Backups
 * are written to and read from a static TargetDirectory, so CreateBackup(string) must run before
 * RestoreFromBackup or DeleteBackup rely on default paths. The constructor parses each connection
 * string into a DbInfo. Every two-database operation handles CMS before Commerce, clearing
 * connection pools around the work so pooled sessions don't hold the databases open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.SqlClient;
using EPiServer.ServiceLocation;
using Mediachase.Data.Provider;

namespace EPiServer.Commerce.TestTools.IntegrationTests
{
	/// <summary>
	/// Holds at most one SqlConnection and one SqlTransaction at a time; isCms only picks the
	/// database when the connection is first created.
	/// </summary>
	public class Database
    {
		/// <summary>
		/// Set by BeginTransaction and cleared by CommitTransaction or RollbackTransaction;
		/// CreateCommand enlists new commands in it while it is set.
		/// </summary>
		private SqlTransaction _transaction;
		/// <summary>
		/// Static, so the value set by any instance's CreateBackup(string) is shared by all
		/// instances and by the static backup-path helpers.
		/// </summary>
		public static string TargetDirectory { get; private set; }
        public DbInfo EcfDbInfo { get; private set;}
        public DbInfo CmsDbInfo { get; private set; }
        /// <summary>
        /// Only the Initial Catalog of each string is extracted; no connection is opened here.
        /// </summary>
        public Database(string epiConnectionString, string commerceConnectionString)
        {
            CmsDbInfo = GetDbInfo(epiConnectionString);
            EcfDbInfo = GetDbInfo(commerceConnectionString);
        }
        /// <summary>
        /// Also true once the transaction has been committed or rolled back, because SqlTransaction
        /// then reports a null Connection, so a finished transaction counts as absent.
        /// </summary>
        public virtual bool IsNoTransaction => _transaction == null || _transaction.Connection == null;
        public string GetConnectionString(bool isCms)
        {
            return isCms ? CmsDbInfo.ConnectionString : EcfDbInfo.ConnectionString;
        }
        /// <summary>
        /// Created lazily by OpenConnection and reset to null by CloseConnection.
        /// </summary>
        public SqlConnection Connection { get; private set; }
        /// <summary>
        /// Runs f inside the current transaction, starting one only if none exists, so repeated
        /// calls with commit false all join the same transaction; ScriptRunner relies on this. On
        /// success the connection stays open; on any exception the transaction is rolled back, the
        /// connection closed and the exception rethrown.
        /// </summary>
        public virtual T Execute<T>(Func<T> f, bool commit, bool isCms)
        {
            try
            {
                OpenConnection(isCms);
                BeginTransaction(isCms);
                var t = f.Invoke();
                if (commit)
                {
                    CommitTransaction();
                }

                return t;
            }
            catch (Exception)
            {
                RollbackTransaction();
                CloseConnection();
                throw;
            }
        }
        public virtual void OpenConnection(bool isCms)
        {
            try
            {
                // Once a connection exists it is reused whatever isCms says, so switching
                // databases needs CloseConnection first.
                if (Connection == null)
                {
                    Connection = new SqlConnection(GetConnectionString(isCms));
                }
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }
            }
            catch (Exception)
            {
                // Discards a connection that failed to open so the next call builds a fresh one.
                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
                throw;
            }
        }
        public virtual void CloseConnection()
        {
            if (Connection == null)
            {
                return;
            }

            // Closing an open connection first commits any pending transaction, so callers that
            // want to discard work must roll back before calling this.
            if (Connection.State != ConnectionState.Closed)
            {
                CommitTransaction();
                Connection.Close();
            }
            else
            {
                Connection.Dispose();
            }
            Connection = null;
        }
        /// <summary>
        /// Does nothing while a live transaction exists, which lets both Execute and ScriptRunner
        /// call it.
        /// </summary>
        public virtual void BeginTransaction(bool isCms)
        {
            if (IsNoTransaction)
            {
                OpenConnection(isCms);
                _transaction = Connection.BeginTransaction();
            }
        }
        public virtual void CommitTransaction()
        {
            if (IsNoTransaction)
            {
                return;
            }

            _transaction.Commit();
            _transaction = null;
        }
        public virtual void RollbackTransaction()
        {
            if (IsNoTransaction)
            {
                return;
            }

            _transaction.Rollback();
            _transaction = null;
        }
        /// <summary>
        /// Commands share the open connection and, when one is active, the shared transaction;
        /// SqlClient requires commands on a connection with a pending local transaction to be
        /// enlisted in it.
        /// </summary>
        public virtual SqlCommand CreateCommand(string commandText, bool isCms)
        {
            OpenConnection(isCms);
            var command = Connection.CreateCommand();
            command.CommandText = commandText;
            if (_transaction != null)
            {
                command.Transaction = _transaction;
            }
            return command;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Rolling back first matters: otherwise CloseConnection would commit the uncommitted
            // work.
            RollbackTransaction();
            CloseConnection();
        }

        public void CreateBackup(string targetDirectory)
        {
            // Null and empty are both rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(targetDirectory))
            {
                throw new ArgumentNullException("targetDirectory");
            }

            // Stored statically so GetBackupFilePath finds these files later; e.g. "C:\Backups"
            // with database "Cms" gives "C:\Backups\Cms.bak".
            TargetDirectory = targetDirectory;

            CreateBackup(CmsDbInfo.ConnectionString, CmsDbInfo.DbName);
            CreateBackup(EcfDbInfo.ConnectionString, EcfDbInfo.DbName);

            SqlConnection.ClearAllPools();
        }

        public void MoveDatabases(string targetDirectory)
        {
            // Pooled connections would keep sessions on the databases and block the detach.
            SqlConnection.ClearAllPools();

            MoveDatabase(CmsDbInfo.ConnectionString, CmsDbInfo.DbName, targetDirectory);            
            MoveDatabase(EcfDbInfo.ConnectionString, EcfDbInfo.DbName, targetDirectory);    
            
            SqlConnection.ClearAllPools();
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket, e.g. "a]b" becomes "[a]]b]";
        /// null becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes for use inside a T-SQL string literal, e.g. "O'Neil" becomes
        /// "O''Neil"; null becomes empty.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        private static void MoveDatabase(string connectionString, string originalDbName, string target)
        {
            // target is prefixed as-is, so it must end with a separator: "D:\Data\" and "Shop"
            // give "D:\Data\Shop.mdf" and "D:\Data\Shop_log.ldf".
            string mdfTarget = $"{target}{originalDbName}.mdf";
            string ldfTarget = $"{target}{originalDbName}_log.ldf";

            //Delete files in case there are files in the target directory
            if (File.Exists(mdfTarget)) File.Delete(mdfTarget);
            if (File.Exists(ldfTarget)) File.Delete(ldfTarget);

            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();

                // In sys.database_files type 0 is the data file and type 1 the log file; if a
                // query returns no row, ExecuteScalar gives null and ToString throws before
                // anything is detached.
                var getMDFPath = new SqlCommand($@"
                USE {QuoteIdentifier(originalDbName)} 
                select physical_name from sys.database_files where type = 0", connection).ExecuteScalar().ToString();

                var getLDFPath = new SqlCommand($@"
                USE {QuoteIdentifier(originalDbName)} 
                select physical_name from sys.database_files where type = 1", connection).ExecuteScalar().ToString();

                // Single-user mode with immediate rollback ends other sessions so the detach
                // succeeds; the files can only be moved once detached.
                new SqlCommand($@"
                USE master
                ALTER DATABASE {QuoteIdentifier(originalDbName)} SET SINGLE_USER WITH ROLLBACK IMMEDIATE

                EXEC sp_detach_db @dbname = N'{EscapeLiteral(originalDbName)}';

                ", connection).ExecuteNonQuery();

                File.Move(getMDFPath, mdfTarget);
                File.Move(getLDFPath, ldfTarget);

                // Reattaches the database under the same name from its new file locations; the
                // following command then restores multi-user access.
                new SqlCommand($@"
                USE master;
                CREATE DATABASE {QuoteIdentifier(originalDbName)} 
                ON (FILENAME = '{EscapeLiteral(mdfTarget)}'),
                (FILENAME = '{EscapeLiteral(ldfTarget)}')
                FOR ATTACH;
                ", connection).ExecuteNonQuery();

                new SqlCommand($@"
                USE master
                ALTER DATABASE {QuoteIdentifier(originalDbName)} SET MULTI_USER WITH NO_WAIT;
                ", connection).ExecuteNonQuery();

                connection.Close();
            }
        }

        /// <summary>
        /// A null path falls back to TargetDirectory\&lt;DbName&gt;.bak for that database.
        /// </summary>
        public void RestoreFromBackup(string cmsBackupFile = null, string ecfBackupFile = null)
        {
            SqlConnection.ClearAllPools();

            RestoreFromBackup(CmsDbInfo.ConnectionString, CmsDbInfo.DbName, cmsBackupFile);
            RestoreFromBackup(EcfDbInfo.ConnectionString, EcfDbInfo.DbName, ecfBackupFile);

            SqlConnection.ClearAllPools();
        }

        public void DeleteBackup()
        {
            Database.DeleteBackup(CmsDbInfo.DbName);
            Database.DeleteBackup(EcfDbInfo.DbName);
        }

        /// <summary>
        /// Pairs a script file with the version parsed from its name, for Sort.
        /// </summary>
        class SortItem
        {
            public Version Version { get; set; }
            public FileInfo File { get; set; }
        }

        /// <summary>
        /// folderPath is joined onto applicationPath; scripts run against the database picked by
        /// isCms, in version order, inside one transaction. If the folder is missing, no scripts
        /// run and the empty transaction is simply committed.
        /// </summary>
        public void ApplyUpgradeScripts(string applicationPath, string folderPath = @"MSBuild\NuGetResources\EPiServer.Commerce.Core\epiupdates_commerce\sql\", bool isCms = false)
        {
            List<FileInfo> sqlUpgradeFiles = new List<FileInfo>();

            var path = Path.Join(applicationPath, folderPath);

            if (Directory.Exists(path))
            {
                sqlUpgradeFiles.AddRange(new DirectoryInfo(path).GetFiles("*.sql"));
            }

            IEnumerable<FileInfo> files = Sort(sqlUpgradeFiles);
            // The scripts run through a separate Database built from the same connection strings,
            // with its own connection and transaction.
            var dbHandler = new Database(CmsDbInfo.ConnectionString, EcfDbInfo.ConnectionString);
            new ScriptRunner(dbHandler).Execute(files, isCms);
            CloseConnection();
        }

        /// <summary>
        /// Sets the data and log files to 200 MB unless a file of that database already reports
        /// exactly 200 MB.
        /// </summary>
        public static void ResizeDatabase(DbInfo info)
        {
            using (var connection = new SqlConnection(info.ConnectionString))
            {
                connection.Open();

                // sys.master_files sizes are 8 KB pages, so (size * 8) / 1024 is megabytes: 25600
                // pages gives 200 MB and skips the change, and 204800KB is the same 200 MB.
                // Logical file names are taken as DbName and DbName_log; the empty CATCH swallows
                // any error, e.g. when those names don't exist.
                new SqlCommand($@"
BEGIN TRY
    IF NOT EXISTS
    (
        SELECT 1
        FROM sys.master_files
        WHERE DB_NAME(database_id) = '{EscapeLiteral(info.DbName)}'
              AND (size * 8) / 1024 = 200
    )
    BEGIN
        ALTER DATABASE {QuoteIdentifier(info.DbName)}
        MODIFY FILE
        (
            NAME = N'{EscapeLiteral(info.DbName)}',
            SIZE = 204800KB
        );
        ALTER DATABASE {QuoteIdentifier(info.DbName)}
        MODIFY FILE
        (
            NAME = N'{EscapeLiteral(info.DbName)}_log',
            SIZE = 204800KB
        );
    END;
END TRY
BEGIN CATCH
END CATCH
", connection).ExecuteNonQuery();

                connection.Close();
            }
        }

        public static void CreateBackup(string connectionString, string originalDbName, string backupFilePath = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();

                // Without an explicit path the file goes under the static TargetDirectory.
                var targetFilePath = backupFilePath ?? GetBackupFilePath(originalDbName);

                // WITH FORMAT writes a new media header, overwriting earlier backup sets in that
                // file instead of appending.
                new SqlCommand($@"
                    BACKUP DATABASE {QuoteIdentifier(originalDbName)} TO DISK = '{EscapeLiteral(targetFilePath)}'
                    WITH FORMAT,
                          MEDIANAME = '{EscapeLiteral(originalDbName)}_backup',
                          NAME = 'Full Backup of {EscapeLiteral(originalDbName)}';
                    ", connection).ExecuteNonQuery();

                connection.Close();
            }
        }

        /// <summary>
        /// Makes up to ten attempts 100 ms apart, resolving connection strings from the service
        /// locator each time; the tenth failure (i = 9) is rethrown. Parameters here are Commerce
        /// first, while RestoreFromBackup takes CMS first.
        /// </summary>
        public static void RestoreFromBackupWithRetries(string ecfDatabaseFileBackup = null, string cmsDatabaseFileBackup = null)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    IConnectionStringHandler connStrings = ServiceLocator.Current.GetInstance<IConnectionStringHandler>();
                    var dbHandler = new Database(connStrings.Cms.ConnectionString, connStrings.Commerce.ConnectionString);
                    dbHandler.RestoreFromBackup(cmsDatabaseFileBackup, ecfDatabaseFileBackup);
                    break;
                }
                catch (Exception)
                {
                    if (i > 8)
                    {
                        throw;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        private static string GetBackupFilePath(string originalDbName)
        {
            // Plain concatenation: "C:\Backups" and "Cms" give "C:\Backups\Cms.bak"; if
            // TargetDirectory was never set, null concatenates as empty and the path becomes
            // "\Cms.bak".
            return Database.TargetDirectory + @"\" + originalDbName + ".bak";
        }

        private static void RestoreFromBackup(string connectionString, string originalDbName, string backupFilePath = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();

                var targetFilePath = backupFilePath ?? GetBackupFilePath(originalDbName);

                // Single-user mode drops other sessions so RESTORE WITH REPLACE can overwrite the
                // live database; multi-user access is restored afterwards.
                new SqlCommand($@"
                USE master 
                ALTER DATABASE {QuoteIdentifier(originalDbName)} SET single_user WITH ROLLBACK IMMEDIATE;
                RESTORE DATABASE {QuoteIdentifier(originalDbName)} FROM DISK = '{EscapeLiteral(targetFilePath)}' WITH REPLACE;
                ALTER DATABASE {QuoteIdentifier(originalDbName)} SET MULTI_USER WITH NO_WAIT;
                ", connection).ExecuteNonQuery();

                connection.Close();
            }
        }

        private static void DeleteBackup(string originalDbName)
        {
            var fileInfo = new FileInfo(GetBackupFilePath(originalDbName));
            // A missing backup file is ignored.
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }
        }

        private static DbInfo GetDbInfo(string connectionString)
        {
            // DbName is the Initial Catalog, empty when the string has none.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            return new DbInfo()
            {
                ConnectionString = connectionString,
                DbName = builder.InitialCatalog
            };
        }

        /// <summary>
        /// Insertion sort by version number, so "1.10" follows "1.3" instead of preceding it as
        /// text would. Equal versions keep input order, since an item is inserted only before a
        /// strictly greater one. Names need at least major.minor: "5.sql" fails Version.TryParse
        /// and throws.
        /// </summary>
        private IEnumerable<FileInfo> Sort(IEnumerable<FileInfo> files)
        {
            var fileVersionList = new List<SortItem>();
            foreach (var file in files)
            {
                Version version = null;
                if (!Version.TryParse(Path.GetFileNameWithoutExtension(file.Name), out version))
                {
                    throw new ArgumentException("File name must be a valid version number: " + file.FullName);
                }

                var currentVersion = new SortItem()
                {
                    File = file,
                    Version = version
                };

                bool inserted = false;
                for (int i = 0;  i < fileVersionList.Count;  i++)
                {
                    // Insert before
                    if (currentVersion.Version.CompareTo(fileVersionList[i].Version) < 0)
                    {
                        fileVersionList.Insert(i, currentVersion);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted)
                {
                    fileVersionList.Add(currentVersion);
                }
            }

            return fileVersionList.Select(s => s.File);
        }
    }
}
