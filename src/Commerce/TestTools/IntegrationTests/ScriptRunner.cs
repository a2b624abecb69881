/*
 * Runs SQL script files through a Database, splitting each file into batches at lines reading only
 * GO (any case, surrounding whitespace ignored). Each batch goes through Database.Execute without
 * committing. ExecuteScripts begins a transaction before the first file and commits after the
 * last, so all batches of all files commit together, or none do when one fails.
 */
using Microsoft.Data.SqlClient;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;

namespace EPiServer.Commerce.TestTools.IntegrationTests
{
    public class ScriptRunner
	{
		private readonly Database _databaseHandler;
		public ScriptRunner(Database databaseHandler)
		{
			_databaseHandler = databaseHandler;
		}

		public virtual void Execute(IEnumerable<FileInfo> files, bool isCms)
		{
			ExecuteScripts(files, isCms);
		}

		private void ExecuteScript(StreamReader stream, bool isCms)
		{
			var sqlStatement = new StringBuilder();
			var currentLine = string.Empty;

			while (currentLine != null)
			{
				currentLine = stream.ReadLine();

				// End of file also flushes the last batch, so a script need not end with GO.
				if (currentLine == null || currentLine.Trim().ToUpper() == "GO")
				{
					if (sqlStatement.Length > 0)
					{
						// Since scripts are arbitrary SQL scripts we aren't specifying the isolation level
						_databaseHandler.Execute(() =>
							{
								var cmd = _databaseHandler.CreateCommand(sqlStatement.ToString(), isCms);
								cmd.ExecuteNonQuery();
								return true;
							}, false, isCms);
						sqlStatement = new StringBuilder();
					}
				}
				else
				{
					// Empty lines are dropped; kept lines are rejoined with CRLF.
					if (currentLine.Length > 0)
					{
						sqlStatement.Append(currentLine);
						sqlStatement.Append("\r\n");
					}
				}
			}
		}

		private void ExecuteScripts(IEnumerable<FileInfo> files, bool isCms)
		{
			// With this transaction already open, the BeginTransaction inside Database.Execute
			// does nothing and each batch joins it.
			_databaseHandler.BeginTransaction(isCms);
			foreach (var file in files)
			{
				using (FileStream fileStream = file.OpenRead())
				{
					var stream = new StreamReader(fileStream, true);
					try
					{
						ExecuteScript(stream, isCms);
					}
					catch (SqlException)
					{
						_databaseHandler.RollbackTransaction();
						throw;
					}
					stream.Dispose();
				}
			}

			_databaseHandler.CommitTransaction();
		}
	}
}
