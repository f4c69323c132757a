/*
 * Maintenance rules for databases older than version 228 that have no type string. They add an
 * optional license database next to the main file to the set of files to process. Before each
 * rebuild they clean up foreign keys in every file except the license one. After each rebuild they
 * reset the shutdown status, remove invalid camera firmware entries and raise the maintenance
 * caller counters. The base class calls these hooks for each file in turn.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private.Versions
{
    internal class BelowVersion228 : MaintenanceVersion
    {
        private const string LicenseDatabaseFileName = "LICENSE.FDB";

        /// <summary>
        /// Kept here as well because the base class's copy is private.
        /// </summary>
        private readonly IDatabaseTools databaseTools;
        private readonly IConstraintsFixer constraintsFixer;

        public BelowVersion228(IDatabaseTools databaseTools,
                               IFileUtils fileUtils,
                               IDatabaseCompressor compressor,
                               IConstraintsFixer constraintsFixer)
            : base(databaseTools, fileUtils, compressor)
        {
            this.databaseTools = databaseTools;
            this.constraintsFixer = constraintsFixer;
        }

        public override bool IsCompatible(int dbVersion, string dbType)
        {
            // Both conditions must hold: for example 227 with a null or empty type matches, while
            // 227 with "MainValueObjectBase" or 228 with an empty type does not.
            return dbVersion < 228 && string.IsNullOrEmpty(dbType);
        }

        protected override IList<string> GetDatabaseFilePaths(string mainDatabaseFilePath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(mainDatabaseFilePath);

            // The main file is always first, and the base class creates the backup folder next to
            // the first entry.
            List<string> allDatabaseFiles = new List<string>();
            allDatabaseFiles.Add(mainDatabaseFilePath);

            string directoryPath = Path.GetDirectoryName(mainDatabaseFilePath);
            // A bare file name with no directory part skips the license file lookup entirely.
            if (string.IsNullOrEmpty(directoryPath))
            {
                return allDatabaseFiles;
            }

            string licenseFilePath = Path.Combine(directoryPath, LicenseDatabaseFileName);
            // The license file is optional. It is included only if it exists when this is called,
            // and the lookup runs again at both information and maintenance time.
            if (!File.Exists(licenseFilePath))
            {
                return allDatabaseFiles;
            }

            allDatabaseFiles.Add(licenseFilePath);
            return allDatabaseFiles;
        }

        protected override async Task PerformPreRebuildMaintenanceAsync(string databaseFilePath,
                                                                        string connectionString,
                                                                        IPartialResult<MaintenanceProgress> partialResult)
        {
            Parameter.RequiresNotNullOrWhiteSpace(databaseFilePath);

            var fileName = Path.GetFileName(databaseFilePath);
            // The comparison is ordinal and case-sensitive, so a file named with different casing
            // would still get the foreign-key cleanup.
            if (!fileName.Equals(LicenseDatabaseFileName, StringComparison.Ordinal))
            {
                await CleanUpForeignKeysAsync(connectionString, partialResult);
            }
        }

        protected override async Task PerformPostRebuildMaintenanceAsync(MaintenanceCaller callerOrigin,
                                                                         string connectionString,
                                                                         IPartialResult<MaintenanceProgress> partialResult)
        {
            // These three steps run one after another, in this order, against the connection
            // string for the rebuilt file.
            await databaseTools.ResetServerShutdownStatusAsync(connectionString);
            await databaseTools.RemoveInvalidCameraModelFirmwaresAsync(connectionString, partialResult);
            await databaseTools.IncreaseMaintenanceCallerCountersAsync(connectionString, callerOrigin);
        }

        private async Task CleanUpForeignKeysAsync(string connectionString, IPartialResult<MaintenanceProgress> partialResult)
        {
            partialResult.Report(MaintenanceProgressStep.CleaningUpForeignKeys);

            try
            {
                // The five cleanups run concurrently. If any throws, Task.WhenAll rethrows the
                // first exception only after all of them have finished.
                await Task.WhenAll(constraintsFixer.CleanUpTableAsync(connectionString, "ALARMKEYVALUE.ALARM_ID", "ALARM.ALARM_ID", partialResult),
                                   constraintsFixer.CleanUpTableAsync(connectionString, "ALARMSEQUENCEIDS.ID", "ALARM.ALARM_ID", partialResult),
                                   constraintsFixer.CleanUpTableAsync(connectionString, "LOGKEYVALUE.LOG_ID", "LOGOBJECT.LOG_ID", partialResult),
                                   constraintsFixer.CleanUpTableAsync(connectionString, "FILE_SEQ.SEQ_ID", "RECORDING_SEQUENCE.RECORDING_SEQUENCE_ID", partialResult),
                                   constraintsFixer.CleanUpTableAsync(connectionString, "FILE_SEQ.FILE_ID", "RECORDING_FILE.RECORDING_FILE_ID", partialResult));
            }
            catch (ConstraintCleanupException e)
            {
                Log.Warn($"Error in constraint cleanup: {e.Message}");
            }

            // Closes the connection before the rebuild that follows.
            databaseTools.Close(connectionString);
            
            partialResult.Report(MaintenanceProgressStep.CleanUpForeignKeysCompleted);
        }
    }
}
