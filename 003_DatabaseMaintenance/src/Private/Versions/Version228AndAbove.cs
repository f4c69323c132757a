/*
 * Maintains databases of version 228 or later that consist of a main file plus optional _LOGS and
 * _RECORDINGS companion files. It extends MaintenanceVersion by supplying the list of existing
 * files and two hooks around the rebuild. Before the rebuild, log and recording databases have
 * their foreign-key columns cleaned up against their primary keys, with the cleanups run
 * concurrently. After the rebuild, the main database has its shutdown status reset and invalid
 * camera firmware entries removed, and every database has its caller counter increased. Each hook
 * asks IDatabaseTools for the type of the database its connection string points at and branches on
 * that.
 */
using Axis.Core.Logging;
using Axis.Core.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;

namespace DatabaseMaintenance.Private.Versions
{
    internal class Version228AndAbove : MaintenanceVersion
    {
        /// <summary>
        /// This is the same instance passed to the base class; it is kept here for type lookups,
        /// closing and the post-rebuild calls.
        /// </summary>
        private readonly IDatabaseTools databaseTools;
        private readonly IConstraintsFixer constraintsFixer;

        public Version228AndAbove(IDatabaseTools databaseTools,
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
            // Only the main database needs version 228 or higher; log and recording databases
            // match at any version, so (200, main) is false while (200, log) is true.
            return (dbVersion >= 228 && dbType == DbTypeStrings.MainValueObjectBase) ||
                   dbType == DbTypeStrings.LogValueObjectBase ||
                   dbType == DbTypeStrings.RecordingValueObjectBase;
        }

        protected override IList<string> GetDatabaseFilePaths(string mainDatabaseFilePath)
        {
            // The main file's extension is dropped and a fixed uppercase ".FDB" is used, so
            // "SITE.fdb" yields "SITE_LOGS.FDB" and "SITE_RECORDINGS.FDB" in the same folder.
            string dbFileNameWithoutExtension = Path.GetFileNameWithoutExtension(mainDatabaseFilePath);
            string logsDbFileName = dbFileNameWithoutExtension + "_LOGS.FDB";
            string recordingsDbFileName = dbFileNameWithoutExtension + "_RECORDINGS.FDB";

            string logsDbFilePath = ReplaceFileName(mainDatabaseFilePath, logsDbFileName);
            string recordingsDbFilePath = ReplaceFileName(mainDatabaseFilePath, recordingsDbFileName);

            // The order is main, logs, recordings; files that do not exist are dropped, including
            // the main file, so the list can be empty.
            return new[] { mainDatabaseFilePath, logsDbFilePath, recordingsDbFilePath }
                .Where(File.Exists)
                .ToList();
        }

        protected override async Task PerformPreRebuildMaintenanceAsync(string databaseFilePath, string connectionString, IPartialResult<MaintenanceProgress> partialResult)
        {
            // Any type other than log or recording, such as the main database, gets no pre-rebuild
            // work.
            string dbType = await databaseTools.GetDbTypeAsync(connectionString);

            if (dbType == DbTypeStrings.LogValueObjectBase)
            {
                await CleanUpLogsAsync(connectionString, partialResult);
            }
            else if (dbType == DbTypeStrings.RecordingValueObjectBase)
            {
                await CleanUpRecordingsAsync(connectionString, partialResult);
            }
        }

        protected override async Task PerformPostRebuildMaintenanceAsync(MaintenanceCaller callerOrigin, string connectionString, IPartialResult<MaintenanceProgress> partialResult)
        {
            string dbType = await databaseTools.GetDbTypeAsync(connectionString);

            if (dbType == DbTypeStrings.MainValueObjectBase)
            {
                // For the main database the order is: reset shutdown status, then remove firmware
                // entries, then increase the counter, which runs for every type.
                await databaseTools.ResetServerShutdownStatusAsync(connectionString);
                await databaseTools.RemoveInvalidCameraModelFirmwaresAsync(connectionString, partialResult);
            }
            await databaseTools.IncreaseMaintenanceCallerCountersAsync(connectionString, callerOrigin);
        }

        private static string ReplaceFileName(string filePath, string newFileName)
        {
            // Keeps the main file's folder, so companion files are looked for beside it.
            return Path.Combine(Path.GetDirectoryName(filePath), newFileName);
        }

        private async Task CleanUpLogsAsync(string connectionString, IPartialResult<MaintenanceProgress> partialResult)
        {
            partialResult.Report(MaintenanceProgressStep.CleaningUpForeignKeys);

            try
            {
                // The three cleanups run at the same time on one connection string. Awaiting
                // WhenAll rethrows the first failure, so only a ConstraintCleanupException is
                // reduced to a warning. Any other exception type propagates and skips Close and
                // the completion report.
                await Task.WhenAll(
                    constraintsFixer.CleanUpTableAsync(connectionString, "ALARMKEYVALUE.ALARM_ID", "ALARM.ALARM_ID", partialResult),
                    constraintsFixer.CleanUpTableAsync(connectionString, "ALARMSEQUENCEIDS.ID", "ALARM.ALARM_ID", partialResult),
                    constraintsFixer.CleanUpTableAsync(connectionString, "LOGKEYVALUE.LOG_ID", "LOGOBJECT.LOG_ID", partialResult));
            }
            catch (ConstraintCleanupException)
            {
                Log.Warn("An error occured when fixing constraints for log database.");
            }

            // This runs whether the cleanup finished or a ConstraintCleanupException was caught.
            databaseTools.Close(connectionString);

            partialResult.Report(MaintenanceProgressStep.CleanUpForeignKeysCompleted);
        }

        private async Task CleanUpRecordingsAsync(string connectionString, IPartialResult<MaintenanceProgress> partialResult)
        {
            partialResult.Report(MaintenanceProgressStep.CleaningUpForeignKeys);

            try
            {
                // Both cleanups target FILE_SEQ, checking its sequence and file columns against
                // their parent tables, and follow the same catch rule as the log cleanup.
                await Task.WhenAll(
                    constraintsFixer.CleanUpTableAsync(connectionString, "FILE_SEQ.SEQ_ID", "RECORDING_SEQUENCE.RECORDING_SEQUENCE_ID", partialResult),
                    constraintsFixer.CleanUpTableAsync(connectionString, "FILE_SEQ.FILE_ID", "RECORDING_FILE.RECORDING_FILE_ID", partialResult));
            }
            catch (ConstraintCleanupException)
            {
                Log.Warn("An error occured when fixing constraints for recording database.");
            }

            databaseTools.Close(connectionString);

            partialResult.Report(MaintenanceProgressStep.CleanUpForeignKeysCompleted);
        }
    }
}
