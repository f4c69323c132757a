/*
 * Compacts a Firebird database by backing it up to "<database>.fbk" and restoring it over the
 * original file. CompressAndRebuildAsync fixes the order: set read-only, validate, back up, close
 * connections and wait for the .fbk handle, restore with Replace, delete the .fbk, set read-write,
 * then set page buffers. Each step reports a MaintenanceProgressStep and turns a failure into a
 * CompressionException that carries a MaintenanceResult. The caller catches that exception, puts
 * the earlier backup copy back over the database, and returns the carried result instead of
 * Success.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private
{
    internal class DatabaseCompressor : IDatabaseCompressor
    {
        private readonly IFileUtils fileUtils;
        private readonly IDatabaseTools databaseTools;

        public DatabaseCompressor(IFileUtils fileUtils, IDatabaseTools databaseTools)
        {
            this.fileUtils = fileUtils;
            this.databaseTools = databaseTools;
        }

        public async Task<MaintenanceResult> CompressAndRebuildAsync(
            string databaseFilePath,
            string backupFolderPath,
            string connectionString,
            IPartialResult<MaintenanceProgress> partialResult)
        {
            Log.Info("Compress and rebuild " + databaseFilePath);
            // The database file must already exist. The backup copy used for the abort path is
            // looked up by this file's name inside backupFolderPath.
            Asserter.Requires(File.Exists(databaseFilePath), "Database file does not exist!");

            // Compression
            var compressedDataBaseFilePath = databaseFilePath + ".fbk";
            try
            {
                // Read-only mode keeps the database from being written during validation and
                // backup. It is switched back to read-write only after a successful rebuild.
                SetDatabaseAccessMode(connectionString, true, partialResult);
                await ValidateAsync(connectionString, partialResult);
                await CompressAsync(connectionString, compressedDataBaseFilePath, partialResult);

                // should not be opened anymore when rebuilding starts gfix will fail with unavaible database error.
                databaseTools.Close(connectionString);
                // The backup file must be released, up to 30 seconds, before the restore reads it.
                // The connection string is then built again from the file path, and that new
                // string is used for every later step.
                await fileUtils.WaitForFileHandleAsync(compressedDataBaseFilePath, System.TimeSpan.FromSeconds(30));
                connectionString = databaseTools.GetLatestFirebirdConnectionString(databaseFilePath);

                await RebuildAsync(connectionString, compressedDataBaseFilePath, partialResult);
                await RemoveCompressedFileAsync(compressedDataBaseFilePath, partialResult);
                SetDatabaseAccessMode(connectionString, false, partialResult);
            }
            catch (CompressionException exception)
            {
                // The backup is expected at backupFolderPath joined with the database file name,
                // for example "C:\db\main.fdb" with folder "D:\bak" gives "D:\bak\main.fdb".
                var backupFilePath = Path.Combine(backupFolderPath, Path.GetFileName(databaseFilePath));
                await AbortMaintenanceAsync(databaseFilePath, backupFilePath, compressedDataBaseFilePath, partialResult);
                return exception.MaintenanceResult;
            }

            // Post-compression
            SetDatabaseOptions(connectionString, partialResult);

            return MaintenanceResult.Success;
        }

        private static void SetDatabaseAccessMode(string connectionString, bool accessModeReadOnly, IPartialResult<MaintenanceProgress> partialResult)
        {
            Log.Info("Setting Database mode to " + accessModeReadOnly);
            MaintenanceProgressStep progressStep = accessModeReadOnly ? MaintenanceProgressStep.SettingReadOnly : MaintenanceProgressStep.SettingReadWrite;
            // Only the file name is reported, taken from the connection string by ToFileName.
            partialResult.Report(progressStep, ToFileName(connectionString));

            var fbConfiguration = new FbConfiguration(connectionString);
            try
            {
                fbConfiguration.SetAccessMode(accessModeReadOnly);
            }
            catch (FbException exception)
            {
                Log.Warn("Setting database mode failed: {0}, requested database mode : {1} ", exception, accessModeReadOnly);
                throw new CompressionException(
                    MaintenanceResult.SetDatabaseAccessModeFailed,
                    string.Format(CultureInfo.InvariantCulture, "Failed setting database access mode {0}", accessModeReadOnly),
                    exception);
            }
        }

        private static async Task ValidateAsync(string connectionString, IPartialResult<MaintenanceProgress> partialResult)
        {
            partialResult.Report(MaintenanceProgressStep.ValidatingDatabase, ToFileName(connectionString));

            // The validation checks the whole database and ignores checksums. The service output
            // is collected through FirebirdOutput so it can be reported afterwards.
            var firebirdValidation = new FbValidation(null)
            {
                ConnectionString = connectionString,
                Options = FbValidationFlags.ValidateDatabase | FbValidationFlags.IgnoreChecksum | FbValidationFlags.Full,
            };
            var firebirdOutput = new FirebirdOutput();
            firebirdValidation.ServiceOutput += firebirdOutput.HandleOutput;

            Log.Info("Validating database...");
            try
            {
                await LongRunningTask.Run(() => firebirdValidation.Execute());
            }
            catch (FbException exception)
            {
                Log.Warn("Database validation failed. {0}", exception);
                throw new CompressionException(MaintenanceResult.ValidationFailed, "Database validation failed.", exception);
            }

            // The collected output lines are joined with newlines. When the text is not empty it
            // is prefixed with one newline so the report starts on its own line. An empty output
            // is reported as an empty string.
            var hasContent = string.Join(Environment.NewLine, firebirdOutput.Results);
            if (!string.IsNullOrEmpty(hasContent))
            {
                hasContent = Environment.NewLine + hasContent;
            }
            Log.Info("Database validation completed for " + ToFileName(connectionString));
            partialResult.Report(MaintenanceProgressStep.ValidationCompleted, hasContent);
        }

        private static async Task CompressAsync(string connectionString, string compressedDatabaseFilePath, IPartialResult<MaintenanceProgress> partialResult)
        {
            partialResult.Report(MaintenanceProgressStep.CompressingDatabase, Path.GetFileName(compressedDatabaseFilePath));

            // NoGarbageCollect skips garbage collection while the backup is being written.
            var firebirdBackup = new FbBackup(null)
            {
                ConnectionString = connectionString,
                Verbose = true,
                Options = FbBackupFlags.NoGarbageCollect,
            };
            firebirdBackup.BackupFiles.Add(new FbBackupFile(compressedDatabaseFilePath, 2048));

            var firebirdOutput = new FirebirdOutput();
            firebirdBackup.ServiceOutput += firebirdOutput.HandleOutput;

            Log.Info("Compressing database");
            try
            {
                await LongRunningTask.Run(() => firebirdBackup.Execute());
            }
            catch (FbException exception)
            {
                Log.Warn("Database compression failed: {0}", exception);
                throw new CompressionException(MaintenanceResult.CompressionFailed, "Database compression failed", exception);
            }

            // The backup can fail in two ways: Execute throws, or gbak errors show up in the
            // captured output. Errors found in the output also abort, and each one is logged.
            var errors = firebirdOutput.GbakErrors.ToList();
            if (errors.Any())
            {
                Log.Warn("Database compression failed due to gbak errors.");
                errors.ForEach(error => Log.Warn(error));
                throw new CompressionException(MaintenanceResult.CompressionFailed, "Database compression failed due to gbak errors.", null);
            }

            Log.Info("Database compression completed for " + compressedDatabaseFilePath);
            partialResult.Report(MaintenanceProgressStep.CompressionCompleted);
        }

        private static async Task RebuildAsync(string connectionString, string compressedDatabaseFilePath, IPartialResult<MaintenanceProgress> partialResult)
        {
            partialResult.Report(MaintenanceProgressStep.RebuildingDatabase, ToFileName(connectionString));

            // Replace lets the restore overwrite the existing database file named in the
            // connection string. The restored database gets a page size of 16384 bytes.
            var firebirdRestore = new FbRestore(null)
            {
                ConnectionString = connectionString,
                Verbose = true,
                Options = FbRestoreFlags.Replace,
                PageSize = 16384
            };
            firebirdRestore.BackupFiles.Add(new FbBackupFile(compressedDatabaseFilePath, 2048));
            var firebirdOutput = new FirebirdOutput();
            firebirdRestore.ServiceOutput += firebirdOutput.HandleOutput;

            Log.Info("Rebuilding database... for path '{0}' and database '{1}'", compressedDatabaseFilePath, ToFileName(connectionString));
            try
            {
                await LongRunningTask.Run(() => firebirdRestore.Execute());
            }
            catch (FbException exception)
            {
                Log.Warn("Database rebuild failed: {0}", exception);
                throw new CompressionException(MaintenanceResult.RebuildFailed, "Database rebuild failed", exception);
            }
            Log.Info("Rebuilding finished ");
            // As with the backup, gbak errors in the output count as a failure even when Execute
            // returned normally.
            var errors = firebirdOutput.GbakErrors.ToList();
            if (errors.Any())
            {
                Log.Warn("Database rebuild failed due to gbak errors.");
                errors.ToList().ForEach(error => Log.Warn(error));
                throw new CompressionException(MaintenanceResult.RebuildFailed, "Database rebuild failed due to gbak errors.", null);
            }

            Log.Info("Database Rebuild completed for " + compressedDatabaseFilePath);
            partialResult.Report(MaintenanceProgressStep.RebuildCompleted);
        }

        private async Task RemoveCompressedFileAsync(string compressedDatabaseFilePath, IPartialResult<MaintenanceProgress> partialResult)
        {
            Log.Info("Start");
            partialResult.Report(MaintenanceProgressStep.RemovingCompressedFile, Path.GetFileName(compressedDatabaseFilePath));
            // Up to 10 attempts one second apart, so roughly ten seconds before giving up.
            var deleted = await fileUtils.TryDeleteFileAsync(compressedDatabaseFilePath, attempts: 10, delay: TimeSpan.FromMilliseconds(1000));
            Log.Info($"End {deleted}");

            if (!deleted)
            {
                throw Asserter.FailException("Failed to delete file.");
            }

            Log.Info("Removing " + compressedDatabaseFilePath + " completed.");
        }

        private static void SetDatabaseOptions(string connectionString, IPartialResult<MaintenanceProgress> partialResult)
        {
            partialResult.Report(MaintenanceProgressStep.SettingDatabaseOptions);
            var fbConfiguration = new FbConfiguration(connectionString);
            // Runs on the rebuilt database after it is back in read-write mode.
            fbConfiguration.SetPageBuffers(0);
        }

        /// <summary>
        /// Only the default restoreFromBackup value of true is used here, so the early return is
        /// not taken on this path.
        /// </summary>
        private async Task AbortMaintenanceAsync(
            string databaseFilePath,
            string backupFilePath,
            string compressedFilePath,
            IPartialResult<MaintenanceProgress> partialResult,
            bool restoreFromBackup = true)
        {
            var oneSeconds = TimeSpan.FromSeconds(1);

            Log.Info("Maintenance has been aborted. The database is left unmodified.");
            partialResult.Report(MaintenanceProgressStep.AbortingMaintenance);

            if (!restoreFromBackup)
            {
                return;
            }

            // The current database file is deleted only when a backup exists to replace it.
            // Without a backup the file stays where it is.
            if (File.Exists(databaseFilePath) && File.Exists(backupFilePath))
            {
                var deleted = await fileUtils.TryDeleteFileAsync(databaseFilePath, attempts: 300, delay: oneSeconds);

                if (!deleted)
                {
                    throw Asserter.FailException("Failed to delete file.");
                }
            }

            // Deleting the .fbk is retried up to 300 times one second apart, roughly five minutes.
            var deletedCompressedFile = await fileUtils.TryDeleteFileAsync(compressedFilePath, attempts: 300, delay: oneSeconds);

            if (!deletedCompressedFile)
            {
                throw Asserter.FailException("Failed to delete file.");
            }

            if (File.Exists(backupFilePath))
            {
                Log.Info(@"Copy ""{0}"" to ""{1}""", backupFilePath, databaseFilePath);
                // File.Copy without overwrite throws if the destination exists. This is reached
                // only after the database file was deleted above or never existed, because both
                // branches check the same backup file.
                File.Copy(backupFilePath, databaseFilePath);
            }
        }

        private static string ToFileName(string connectionString)
        {
            // The Database entry of the connection string is parsed, and only its file name is
            // returned for progress messages.
            var databaseFilePath = new FbConnectionStringBuilder(connectionString).Database;
            return Path.GetFileName(databaseFilePath);
        }
    }
}
