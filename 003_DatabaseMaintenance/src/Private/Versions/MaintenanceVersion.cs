/*
 * Common maintenance flow shared by every database version. Subclasses decide which database
 * versions they accept, which files belong to a database, and what runs before and after each
 * rebuild. GetMaintenanceInformation measures all files for the estimate. PerformMaintenanceAsync
 * creates one timestamped backup folder, then for each file waits for exclusive access, backs it
 * up and runs the pre-rebuild hook. It then compresses and rebuilds the file and runs the
 * post-rebuild hook, stopping at the first result that is not Success.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using DatabaseMaintenance.Exceptions;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private.Versions
{
    internal abstract class MaintenanceVersion : IMaintenanceVersion
    {
        private readonly IDatabaseTools databaseTools;
        private readonly IFileUtils fileUtils;
        private readonly IDatabaseCompressor compressor;

        protected MaintenanceVersion(IDatabaseTools databaseTools,
                                     IFileUtils fileUtils,
                                     IDatabaseCompressor compressor)
        {
            this.databaseTools = databaseTools;
            this.fileUtils = fileUtils;
            this.compressor = compressor;
        }

        public abstract bool IsCompatible(int dbVersion, string dbType);
        protected abstract IList<string> GetDatabaseFilePaths(string mainDatabaseFilePath);
        protected abstract Task PerformPreRebuildMaintenanceAsync(string databaseFilePath,
                                                                  string connectionString,
                                                                  IPartialResult<MaintenanceProgress> partialResult);

        protected abstract Task PerformPostRebuildMaintenanceAsync(MaintenanceCaller callerOrigin,
                                                                   string connectionString,
                                                                   IPartialResult<MaintenanceProgress> partialResult);

        public MaintenanceInfo GetMaintenanceInformation(MaintenanceParameters parameters)
        {
            IList<string> filePaths = GetDatabaseFilePaths(parameters.DatabaseFilePath);

            // One connection string per file, in the same order as filePaths. Each one is logged
            // before any is measured.
            List<string> connectionStrings = filePaths.Select(databaseTools.GetConnectionString).ToList();
            connectionStrings.ForEach(databaseTools.LogDatabaseInformation);

            // The lowest ODS version across the files is reported, so one old file marks the whole
            // set as old.
            var oldestOdsVersion = connectionStrings.Min(connectionString => databaseTools.GetOdsVersion(connectionString));
            // Sizes are summed in bytes. For example, 2 GB and 10 MB files give about 2.01 GB for
            // the time estimate.
            var totalFileSize = filePaths.Sum(file => new FileInfo(file).Length);
            double maxMaintenanceTime = databaseTools.EstimateMaxMaintenanceTime(totalFileSize);

            return new MaintenanceInfo(this, parameters.DatabaseFilePath, oldestOdsVersion, maxMaintenanceTime, totalFileSize, filePaths.Count, parameters.LogDirectory, parameters.CallerOrigin);
        }

        public async Task<MaintenanceResult> PerformMaintenanceAsync(MaintenanceInfo maintenanceInfo, IPartialResult<MaintenanceProgress> partialResult)
        {
            // File paths are looked up again rather than taken from maintenanceInfo, so the set
            // can differ if files appeared or vanished since the information was gathered.
            IList<string> filePaths = GetDatabaseFilePaths(maintenanceInfo.MainDatabaseFilePath);

            string backupFolderPath;
            // An empty file list passes null here. Path.GetDirectoryName(null) returns null,
            // Path.Combine then throws, and that is caught as a failed folder creation.
            if (!TryCreateTimestampedBackupFolder(filePaths.FirstOrDefault(), maintenanceInfo.CallerOrigin, out backupFolderPath))
            {
                return MaintenanceResult.BackupFolderCreationFailed;
            }

            // Files are processed one at a time. A failure stops the loop, and files already
            // rebuilt stay rebuilt.
            foreach (var filePath in filePaths)
            {
                var result = await PerformMaintenanceInternalAsync(filePath, backupFolderPath, maintenanceInfo.CallerOrigin, partialResult);
                if (result != MaintenanceResult.Success)
                {
                    return result;
                }
            }

            return MaintenanceResult.Success;
        }

        private static bool TryCreateTimestampedBackupFolder(string filePath, MaintenanceCaller callerOrigin, out string backupFolderPath)
        {
            backupFolderPath = null;

            try
            {
                // A folder read from the registry is used as it is. The default "backup" folder
                // next to the database is used only when the registry gives none.
                var backupDir = GetRegistryBackupDir(callerOrigin);

                if (backupDir == null)
                {
                    backupDir = Path.Combine(Path.GetDirectoryName(filePath), "backup");

                    if (!Directory.Exists(backupDir))
                    {
                        Directory.CreateDirectory(backupDir);
                    }
                }

                // The name is "PreMaintenance_" followed by local time as yyyy-MM-dd_HH-mm-ss.fff.
                // The milliseconds keep runs started in the same second apart.
                var backupTime = string.Format(CultureInfo.InvariantCulture, "PreMaintenance_{0}", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss.fff", CultureInfo.InvariantCulture));
                backupFolderPath = Path.Combine(backupDir, backupTime);
                // CreateDirectory also creates any missing parent folders, including a registry
                // folder that does not exist yet.
                Directory.CreateDirectory(backupFolderPath);
            }
            catch (Exception exception) when (exception.IsNotFatal())
            {
                return false;
            }

            return true;
        }

        private static string GetRegistryBackupDir(MaintenanceCaller callerOrigin)
        {
            string registrySubKey;

            // The standalone caller never reads the registry, so it always gets the default
            // folder.
            if (callerOrigin == MaintenanceCaller.StandaloneDatabaseMaintainer)
            {
                return null;
            }

            if (callerOrigin == MaintenanceCaller.AcsSetup || callerOrigin == MaintenanceCaller.AcsAdmin)
            {
                registrySubKey = @"AXIS Camera Station Server";
            }
            else if (callerOrigin == MaintenanceCaller.AdmSetup || callerOrigin == MaintenanceCaller.AdmAdmin)
            {
                registrySubKey = @"AXIS Device Manager Server";
            }
            else
            {
                throw Asserter.FailException("Unknown MaintenanceCaller");
            }

            try
            {
                var backupDirKeyPath = @"SOFTWARE\Axis Communications\" + registrySubKey;
                using (var backupDir = Registry.LocalMachine.OpenSubKey(backupDirKeyPath))
                {
                    // A missing key gives null through ?., and a value that is not a string gives
                    // null through as. Either falls back to the default folder.
                    return backupDir?.GetValue("BackupDir") as string;
                }
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Unable to get backup folder. {e}");
                return null;
            }
        }

        private async Task<MaintenanceResult> PerformMaintenanceInternalAsync(string databaseFilePath,
                                                                              string backupFolderPath,
                                                                              MaintenanceCaller callerOrigin,
                                                                              IPartialResult<MaintenanceProgress> partialResult)
        {
            Parameter.RequiresNotNullOrWhiteSpace(databaseFilePath);

            if (!fileUtils.FileExists(databaseFilePath))
            {
                Log.Warn(string.Format(CultureInfo.InvariantCulture, "Cannot find database: " + databaseFilePath));
                return MaintenanceResult.DatabaseNotFound;
            }

            string connectionString = databaseTools.GetConnectionString(databaseFilePath);

            // The 30-second wait returns DatabaseAccessFailed if another process keeps the file
            // open.
            if (!await fileUtils.WaitForFileHandleAsync(databaseFilePath, TimeSpan.FromSeconds(30)))
            {
                return MaintenanceResult.DatabaseAccessFailed;
            }

            // The backup is copied before any pre-rebuild change is made to the file.
            await CreateBackupFileAsync(databaseFilePath, backupFolderPath, partialResult);
            await PerformPreRebuildMaintenanceAsync(databaseFilePath, connectionString, partialResult);

            MaintenanceResult result = await compressor.CompressAndRebuildAsync(databaseFilePath, backupFolderPath, connectionString, partialResult);
            if (result != MaintenanceResult.Success)
            {
                return result;
            }

            // After the rebuild, the connection string is fetched again through
            // GetLatestFirebirdConnectionString, and only the post-rebuild hook uses it.
            connectionString = databaseTools.GetLatestFirebirdConnectionString(databaseFilePath);
            await PerformPostRebuildMaintenanceAsync(callerOrigin, connectionString, partialResult);

            return MaintenanceResult.Success;
        }

        private async Task CreateBackupFileAsync(string databaseFilePath, string backupFolderPath, IPartialResult<MaintenanceProgress> partialResult)
        {
            // All files share one backup folder and keep their own names, for example a main file
            // and a license file side by side.
            string destinationFilePath = Path.Combine(backupFolderPath, Path.GetFileName(databaseFilePath));

            partialResult.Report(MaintenanceProgressStep.CreatingBackupFile, Path.GetFileName(destinationFilePath));
            await fileUtils.BackupFileAsync(databaseFilePath, destinationFilePath);
            partialResult.Report(MaintenanceProgressStep.CreateBackupFileCompleted);
        }
    }
}
