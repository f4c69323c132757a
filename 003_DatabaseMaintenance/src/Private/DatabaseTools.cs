/*
 * Finds a working embedded Firebird connection for a database file and runs maintenance steps
 * against it. Most public methods either open an FbConnection directly or send SQL through the
 * injected database service, often inside one transaction. The steps read or change rows in the
 * APPSETTINGS key/value table or the FIRMWARE_CAMERAMODELFIRMWARE table. GetConnectionString
 * probes a Firebird 2.5 client first and then a 3.0 client, and its result feeds the other calls.
 * Some methods only log FbException and carry on, while others wrap it in
 * DatabaseConnectException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Logging;
using Axis.Core.Threading;
using DatabaseMaintenance.Exceptions;
using FirebirdSql.Data.Services;
using FirebirdSql.Data.FirebirdClient;
using System.Data.Common;

#pragma warning disable SA1629 // Documentation text should end with a period
namespace DatabaseMaintenance.Private
#pragma warning restore SA1629 // Documentation text should end with a period
{
	/// <summary>
	/// Tools for executing maintenance on the Database.
	/// </summary>
	internal class DatabaseTools : IDatabaseTools
	{
		/// <summary>
		/// ClearServerIdAsync refuses databases whose DBVersion setting parses to a value below
		/// this.
		/// </summary>
		private const int MinimumDatabaseVersionServerId = 101;

		private static readonly string DbVersionKey = "DBVersion";
		private static readonly string DbTypeKey = "DBType";

		private readonly IDatabaseService databaseService;

		/// <summary>
		/// Directory of the executing assembly, which is the base for the relative client library
		/// paths from FirebirdServerInstallations.
		/// </summary>
		private readonly string locations = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

		private struct Caller
		{
			public string Name;
		}


		public DatabaseTools(IDatabaseService databaseService)
		{
			this.databaseService = databaseService;
		}


		/// <summary>
		/// Converts bytes to GiB (divisor 2^30), scales by 1.5, rounds up and multiplies by 10. For
		/// example, 3 GiB gives 4.5, which rounds up to 5, so the result is 50.
		/// </summary>
		public double EstimateMaxMaintenanceTime(long databaseSize)
		{
			double databaseSizeInGb = (double)databaseSize / 1073741824;
			return Math.Ceiling(databaseSizeInGb * 15 / 10) * 10;
		}

		public string GetConnectionString(string databaseFilePath)
		{

			// This probes by actually opening the database, so it fails with
			// DatabaseConnectException when neither client library can open the file.
			string connectionString = SelectSuitableConnectionString(databaseFilePath);
			return connectionString;

		}

		/// <summary>
		/// The using block disposes the connection on every path; an FbException from opening or
		/// reading is logged and rethrown wrapped in DatabaseConnectException.
		/// </summary>
		public Version GetOdsVersion(string connectionString)
		{
			using (var connection = new FbConnection(connectionString))
			{
				try
				{
					Log.Info("Opening connection to {0}", connection.ConnectionString);
					connection.Open();
					Log.Info("Connection opened");

					var info = new FbDatabaseInfo(connection);
					return new Version(info.GetOdsVersion(), info.GetOdsMinorVersion());
				}
				catch (FbException ex)
				{
					Log.Warn("Could not open database connection: {0}", ex);
					throw new DatabaseConnectException("Could not open database connection.", ex);
				}
			}
		}

		/// <summary>
		/// Unlike GetOdsVersion, the try surrounds the using block, so FbException thrown while
		/// logging the content is wrapped as well.
		/// </summary>
		public void LogDatabaseInformation(string connectionString)
		{
			try
			{
				using (var connection = new FbConnection(connectionString))
				{
					Log.Info("Opening connection to {0}", connection.ConnectionString);
					connection.Open();
					Log.Info("Connection opened");

					LogDatabaseContent(new FbDatabaseInfo(connection));
				}
			}
			catch (FbException ex)
			{
				Log.Warn("Could not open database connection: {0}", ex);
				throw new DatabaseConnectException("Could not open database connection.", ex);
			}
		}

		/// <summary>
		/// Only FbException is caught and logged, so a failed reset does not stop the caller; other
		/// exceptions propagate.
		/// </summary>
		public async Task ResetServerShutdownStatusAsync(string connectionString)
		{
			try
			{
				await databaseService.ExecuteNonQueryAsync(
					connectionString: connectionString,
					$"UPDATE APPSETTINGS SET DBVALUE='0' WHERE DBKEY ='NoOfUnexpectedServerShutdowns'");

			}
			catch (FbException exception)
			{
				Log.Warn("Reset of server shutdown status failed: {0}", exception.Message);
			}

		}

		/// <summary>
		/// The caller key is resolved before the try, so an unknown origin throws ArgumentException
		/// instead of being logged. The existence check, the value read and the upsert all run in
		/// one transaction that is committed only after the write.
		/// </summary>
		public async Task IncreaseMaintenanceCallerCountersAsync(string connectionString, MaintenanceCaller callerOrigin)
		{
			var caller = GetCallerNameAndId(callerOrigin);

			try
			{
				await databaseService.TransactionAsync(connectionString, async transaction =>
				{
					long callerCounterExist = await databaseService.ExecuteScalarAsync<long>(
						transaction,
						$"SELECT COUNT(*) FROM APPSETTINGS WHERE DBKEY = '{caller.Name}';");

					FormattableString sql = await GetUpsertSqlAsync(callerCounterExist > 0, caller.Name, transaction);

					await databaseService.ExecuteNonQueryAsync(transaction, sql);

					transaction.Commit();
				});

			}
			catch (FbException ex)
			{
				Log.Error("Update of maintenance origin counter failed: {0}", ex);
			}

		}

		/// <summary>
		/// The connection string is resolved before the file check, and resolving it already tries
		/// to open the database.
		/// </summary>
		public async Task ClearServerIdAsync(string databaseFilePath)
		{
			string sourceConnectionString = GetConnectionString(databaseFilePath);
			if (!File.Exists(databaseFilePath))
			{
				throw new FileNotFoundException("The database file can not be found.", databaseFilePath);
			}
			if (await GetDbVersionAsync(sourceConnectionString) < MinimumDatabaseVersionServerId)
			{
				throw new NotSupportedException("The database version is not supported.");
			}

			await databaseService.ExecuteNonQueryAsync(
				connectionString: sourceConnectionString,
				$"UPDATE APPSETTINGS SET DBVALUE = '' WHERE DBKEY = 'ServerGUID'");
		}

		/// <summary>
		/// Pools are cleared first so no pooled connection holds the database open, then a forced
		/// shutdown with a 10-second timeout is requested; failures are only logged.
		/// </summary>
		public void Close(string connectionString)
		{
			try
			{
				FbConnection.ClearAllPools();
				var dbConfiguration = new FbConfiguration(connectionString);
				dbConfiguration.DatabaseShutdown(FbShutdownMode.Forced, 10);

				Log.Debug("Closed database connection");
			}
			catch (FbException exception)
			{
				Log.Info("Failed to close database: {0}", exception.Message);
			}
		}

		/// <summary>
		/// Returns true when the table is absent, when it has no rows with a NULL CAMERAMODEL, or
		/// after those rows are deleted and committed. Returns false only when an FbException
		/// occurs.
		/// </summary>
		public async Task<bool> RemoveInvalidCameraModelFirmwaresAsync(string connectionString, IPartialResult<MaintenanceProgress> partialResult)
		{
			try
			{
				return await databaseService.TransactionAsync(connectionString: connectionString, async (transaction) =>
				{
					// Checks the system relations table so the DELETE is never run against a
					// database without this table.
					long count = await databaseService.ExecuteScalarAsync<long>(
						transaction,
						$@"SELECT COUNT(*) FROM RDB$RELATIONS WHERE
									RDB$RELATION_NAME = 'FIRMWARE_CAMERAMODELFIRMWARE';");
					// Both early returns leave the transaction uncommitted, but no data has been
					// changed at that point.
					if (count <= 0)
					{
						Log.Info("Found no FIRMWARE_CAMERAMODELFIRMWARE table");
						return true;
					}

					long invalidEntryCount = await databaseService.ExecuteScalarAsync<long>(
						transaction,
						$"SELECT COUNT(*) FROM FIRMWARE_CAMERAMODELFIRMWARE WHERE CAMERAMODEL is NULL;");
					if (invalidEntryCount == 0)
					{
						Log.Info("Found no invalid entries in the FIRMWARE_CAMERAMODELFIRMWARE table");
						return true;
					}

					Log.Info("Found {0} invalid entries in the FIRMWARE_CAMERAMODELFIRMWARE table", invalidEntryCount);
					// The count is reported to the progress sink before the delete, so it is
					// reported even if the delete later fails.
					partialResult.Report(MaintenanceProgressStep.InvalidFirmwareEntriesFound,
						FormattableString.Invariant($"\tFound {invalidEntryCount} invalid firmware entries"));

					await databaseService.ExecuteNonQueryAsync(
						transaction,
						$"DELETE FROM FIRMWARE_CAMERAMODELFIRMWARE WHERE CAMERAMODEL is NULL;");

					transaction.Commit();
					Log.Info("Invalid firmware entries removed.");

					return true;
				});
			}
			catch (FbException exception)
			{
				Log.Warn("Failed to remove invalid firmware entries: {0}", exception.Message);
				return false;
			}
		}

		/// <summary>
		/// Parsing uses the invariant culture; a missing or non-numeric DBVersion value makes
		/// int.Parse throw.
		/// </summary>
		public async Task<int> GetDbVersionAsync(string connectionString)
		{
			return int.Parse(await databaseService.ExecuteScalarAsync<string>(
					connectionString: connectionString,
					$"SELECT DBVALUE FROM APPSETTINGS WHERE DBKEY = '{DbVersionKey}'"),
					CultureInfo.InvariantCulture);

		}

		public async Task<string> GetDbTypeAsync(string connectionString)
		{
			return await databaseService.ExecuteScalarAsync<string>(
					connectionString: connectionString,
					$"SELECT DBVALUE FROM APPSETTINGS WHERE DBKEY = '{DbTypeKey}'");
		}

		/// <summary>
		/// Uses the highest-versioned installation without probing whether that client can open the
		/// file.
		/// </summary>
		public string GetLatestFirebirdConnectionString(string databaseFilePath)
		{
			FirebirdServerInstallations.FirebirdServerInstallation installation = FirebirdServerInstallations.GetLatestFirebirdServerInstallation();
			return GetFirebirdConnectionString(databaseFilePath, installation.ClientLibraryPath);
		}


		[SuppressMessage(
			"Reliability",
			"CA1031:Do not catch general exception types",
			Justification = "It is ok to catch all types of exceptions in this case.")]
		private static void LogDatabaseContent(FbDatabaseInfo fbdbInfo)
		{
			// IOException io s thrown as general exception when transactions exceed max limit.
			string transactionCount;
			try
			{
				// Only this call is guarded; the remaining info reads below can still throw to the
				// caller.
				transactionCount = fbdbInfo.GetActiveTransactionsCount().ToString(CultureInfo.InvariantCulture);
			}
			catch (Exception generalException) when (generalException.IsNotFatal())
			{
				// The message replaces the number in the log line, so logging continues when the
				// count cannot be read.
				transactionCount = "Transaction limit reached.";
			}

			Log.Info("Database content");
			Log.Info("  ODS version: {0}.{1}", fbdbInfo.GetOdsVersion(), fbdbInfo.GetOdsMinorVersion());
			Log.Info("  Firebird Server version: {0}", fbdbInfo.GetServerVersion());
			Log.Info("  Sweep interval: {0}", fbdbInfo.GetSweepInterval());
			Log.Info("  Page size: {0}", fbdbInfo.GetPageSize());
			Log.Info("  Number of pages: {0}", fbdbInfo.GetDatabaseSizeInPages());
			Log.Info("  Number of active transactions: {0}", transactionCount);
			Log.Info("  Number of the next transaction: {0}", fbdbInfo.GetNextTransaction());
			Log.Info("  Purge count: {0}", fbdbInfo.GetPurgeCount());
			Log.Info("  Number of page reads: {0}", fbdbInfo.GetReads());
			Log.Info("  Number of page writes: {0}", fbdbInfo.GetWrites());
			Log.Info("  Backout count: {0}", fbdbInfo.GetBackoutCount());
			Log.Info("  Expunge count: {0}", fbdbInfo.GetExpungeCount());
		}

		/// <summary>
		/// Both admin origins share one counter key; any origin not listed throws
		/// ArgumentException.
		/// </summary>
		private static Caller GetCallerNameAndId(MaintenanceCaller callerOrigin)
		{
			string callerName = string.Empty;
			switch (callerOrigin)
			{
				case MaintenanceCaller.StandaloneDatabaseMaintainer:
					callerName = "AcsDatabaseMaintainerCounter";
					break;
				case MaintenanceCaller.AcsSetup:
					callerName = "AcsSetupCounter";
					break;
				case MaintenanceCaller.AcsAdmin:
				case MaintenanceCaller.AdmAdmin:
					callerName = "DatabaseMaintenanceServiceCounter";
					break;
				case MaintenanceCaller.AdmSetup:
					callerName = "AdmSetupCounter";
					break;
				default:
					throw new ArgumentException("The calling maintenance toolhas incorrect origin identifier.");
			}

			return new Caller {Name = callerName};
		}

		private async Task<FormattableString> GetUpsertSqlAsync(bool callerCounterExist, string callerName, FbTransaction transaction)
		{
			FormattableString sql;
			if (callerCounterExist)
			{
				// Convert.ToInt32 turns a null value into 0, so a row with a NULL DBVALUE is
				// updated to 1. A stored "4" becomes 5.
				string existingCountValueAsString = await databaseService.ExecuteScalarAsync<string>(
						transaction,
						$"SELECT DBVALUE FROM APPSETTINGS WHERE DBKEY = '{callerName}';");
				int existingCountValue = Convert.ToInt32(existingCountValueAsString, CultureInfo.InvariantCulture);
				sql = $"UPDATE APPSETTINGS SET DBVALUE = {existingCountValue + 1} WHERE DBKEY ='{callerName}';";
			}
			else
			{
				// A new row starts the counter at 1 and takes its SETTING_ID from the
				// HIBERNATE_SEQUENCE generator.
				sql = $@"INSERT INTO APPSETTINGS
				(SETTING_ID, VERSION, DBKEY, DBVALUE, LASTSAVED, CREATEDTIME) values
				(NEXT VALUE FOR HIBERNATE_SEQUENCE, 1, '{callerName}', 1, 
				CURRENT_TIMESTAMP, CURRENT_TIMESTAMP);";
			}

			return sql;
		}

		private string SelectSuitableConnectionString(string databaseFilePath)
		{
			// Both strings are built up front; the 2.5 client is tried first, so it wins whenever
			// both can open the file.
			string firebirdTwoConnectionString = GetFirebirdConnectionString(databaseFilePath, FirebirdServerInstallations.GetFirebirdServerTwoInstallation().ClientLibraryPath);
			string firebirdThreeConnectionString = GetFirebirdConnectionString(databaseFilePath, FirebirdServerInstallations.GetFirebirdServerThreeInstallation().ClientLibraryPath);

			if (TryOpenDatabaseUsing(firebirdTwoConnectionString))
			{
				return firebirdTwoConnectionString;
			}
			if (TryOpenDatabaseUsing(firebirdThreeConnectionString))
			{
				return firebirdThreeConnectionString;
			}

			// Reached only when neither client library opens the database.
			throw new DatabaseConnectException(string.Format(
				CultureInfo.InvariantCulture,
				"Could not open database connection using {0} or {1}.",
				nameof(firebirdTwoConnectionString),
				nameof(firebirdThreeConnectionString)), null);
		}

		[SuppressMessage(
			"Reliability",
			"CA1031:Do not catch general exception types",
			Justification = "Because no specific exception is expected and loop should not be terminated.")]
		private static bool TryOpenDatabaseUsing(string connectionString)
		{
			// Only FbException and DllNotFoundException mean "cannot open" here; any other
			// exception propagates to the caller.
			try
			{
				using (var connection = new FbConnection(connectionString))
				{
					connection.Open();
					connection.Close();
					return true;
				}
			}
			catch (FbException ex)
			{
				Log.Warn($"Failed to connect to to the database using {connectionString}. " + ex);
				return false;
			}
			catch (DllNotFoundException ex)
			{
				Log.Warn(ex);
				return false;
			}
		}

		private string GetFirebirdConnectionString(string databaseFilePath, string firebirdClientLibraryPath)
		{
			var connectionBuilder = new FbConnectionStringBuilder
			{
				Database = databaseFilePath,
				ServerType = FbServerType.Embedded, // Make it embedded database.
				UserID = "SYSDBA",
				Password = "masterkey",
				Charset = "UTF8",
				Dialect = 3, // dialect 3 is only for databases of ods version 11 (firebird 2.1)
				Pooling = false, // disable connection pooling to make sure embedded server releases all resources when connection is closed
				NoGarbageCollect = true, // turn off garbage collection so it doesn't do things behind our backs (i.e. rolling back transactions)
				ClientLibrary = Path.Combine(locations, firebirdClientLibraryPath)
			};
			return connectionBuilder.ConnectionString;
		}
	}
}
