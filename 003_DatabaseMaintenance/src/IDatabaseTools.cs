/*
 * Declares the database helper operations that maintenance code reaches by connection string or
 * file path. These cover building connection strings, reading the ODS version, database version
 * and type, logging, and per-run database updates.
 */
using Axis.Core.Threading;
using FirebirdSql.Data.FirebirdClient;
using System.Threading.Tasks;

namespace DatabaseMaintenance
{
    public interface IDatabaseTools
    {
        double EstimateMaxMaintenanceTime(long databaseSize);
        string GetConnectionString(string databaseFilePath);
        string GetLatestFirebirdConnectionString(string databaseFilePath);
        System.Version GetOdsVersion(string connectionString);
        void LogDatabaseInformation(string connectionString);
        Task ResetServerShutdownStatusAsync(string connectionString);
        Task IncreaseMaintenanceCallerCountersAsync(string connectionString, MaintenanceCaller callerOrigin);
        /// <summary>
        /// Version228AndAbove calls this after constraint cleanup and before reporting that cleanup
        /// completed.
        /// </summary>
        void Close(string connectionString);
        Task<bool> RemoveInvalidCameraModelFirmwaresAsync(string connectionString, IPartialResult<MaintenanceProgress> partialResult);
        Task<int> GetDbVersionAsync(string connectionString);
        /// <summary>
        /// The result is compared against DbTypeStrings constants to choose per-database work.
        /// </summary>
        Task<string> GetDbTypeAsync(string connectionString);
        Task ClearServerIdAsync(string databaseFilePath);
    }
}
