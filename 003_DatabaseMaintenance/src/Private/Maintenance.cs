/*
 * Entry point for database maintenance, run in two steps. GetMaintenanceInfoAsync checks that the
 * file exists, reads its version and type, and picks the one IMaintenanceVersion that accepts
 * them. It then asks that version for a MaintenanceInfo. PerformMaintenanceAsync takes that
 * MaintenanceInfo back and hands the work to the version stored in it. Afterwards it always moves
 * the Firebird log into the log directory.
 */
using DatabaseMaintenance.Exceptions;
using DatabaseMaintenance.Private.Versions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Threading;
using Axis.Core.Logging;
using FirebirdSql.Data.FirebirdClient;

namespace DatabaseMaintenance.Private
{
    internal class Maintenance : IMaintenance
    {
        private readonly IDatabaseTools databaseTools;
        private readonly IFileUtils fileUtils;
        private readonly IEnumerable<IMaintenanceVersion> maintenanceVersions;

        public Maintenance(IDatabaseTools databaseTools, IFileUtils fileUtils, IEnumerable<IMaintenanceVersion> maintenanceVersions)
        {
            this.databaseTools = databaseTools;
            this.fileUtils = fileUtils;
            this.maintenanceVersions = maintenanceVersions;
        }

        public async Task<MaintenanceInfo> GetMaintenanceInfoAsync(MaintenanceParameters parameters)
        {
            string databaseFilePath = parameters.DatabaseFilePath;

            if (!fileUtils.FileExists(databaseFilePath))
            {
                throw new DatabaseNotFoundException($"Can't find database at {databaseFilePath}.");
            }

            string sourceConnectionString = databaseTools.GetConnectionString(databaseFilePath);
            int dbVersion;
            string dbType;
            try
            {
                dbVersion = await databaseTools.GetDbVersionAsync(sourceConnectionString);
                dbType = await databaseTools.GetDbTypeAsync(sourceConnectionString);
            }
            catch (FbException exception)
            {
                // Only FbException is turned into DatabaseConnectException. Other failures pass
                // through unchanged.
                throw new DatabaseConnectException("Couldn't read information from database", exception);
            }

            // Single throws when no version or more than one version accepts the version and type,
            // so the compatibility rules must not overlap.
            IMaintenanceVersion maintenanceVersion = maintenanceVersions.Single(version => version.IsCompatible(dbVersion, dbType));
            return await LongRunningTask.Run(() => maintenanceVersion.GetMaintenanceInformation(parameters));
        }

        public async Task<MaintenanceResult> PerformMaintenanceAsync(MaintenanceInfo maintenanceInfo, IPartialResult<MaintenanceProgress> partialResult)
        {
            try
            {
                return await maintenanceInfo.MaintenanceVersion.PerformMaintenanceAsync(maintenanceInfo, partialResult);
            }
            finally
            {
                // The source "firebird.log" is a relative path, resolved against the process
                // working directory. This runs in finally, so the log is moved even when
                // maintenance throws. A missing log is silently ignored by MoveFile.
                string targetFile = Path.Combine(maintenanceInfo.LogDirectory, "firebird.log");
                fileUtils.MoveFile("firebird.log", targetFile);
            }
        }
    }
}
