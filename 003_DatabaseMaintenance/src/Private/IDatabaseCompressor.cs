/*
 * Declares the combined compress-and-rebuild step for one database file. It takes a backup folder
 * and a connection string, reports progress, and returns a MaintenanceResult.
 */
using Axis.Core.Threading;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private
{
    internal interface IDatabaseCompressor
    {
        Task<MaintenanceResult> CompressAndRebuildAsync(string databaseFilePath,
                                                        string backupFolderPath,
                                                        string connectionString,
                                                        IPartialResult<MaintenanceProgress> partialResult);
    }
}
