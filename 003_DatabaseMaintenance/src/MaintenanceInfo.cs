using DatabaseMaintenance.Private.Versions;
using System;

namespace DatabaseMaintenance
{
    /// <summary>
    /// Basic database maintenance info.
    /// </summary>
    public class MaintenanceInfo
    {
        /// <summary>
        /// Initialize a new instance of <see cref="MaintenanceInfo"/>.
        /// </summary>
        /// <param name="maintenanceVersion">Selected maintenance version.</param>
        /// <param name="mainDatabaseFilePath">Selected main database file path.</param>
        /// <param name="minimumOdsVersion">Minimum ODS version.</param>
        /// <param name="estimatedMaxTime">Estimated maintenance time in seconds.</param>
        /// <param name="databaseSize"> Database size.</param>
        /// <param name="databaseFileCount"> Database file count.</param>
        /// <param name="logDirectory"> Log directory path</param>
        /// <param name="callerOrigin">Caller origin.</param>
        public MaintenanceInfo(
            IMaintenanceVersion maintenanceVersion,
            string mainDatabaseFilePath,
            Version minimumOdsVersion,
            double estimatedMaxTime,
            long databaseSize,
            int databaseFileCount,
            string logDirectory,
            MaintenanceCaller callerOrigin)
        {
            // No argument is checked here, so null paths, a null version or a negative size or
            // time are stored as given.
            MaintenanceVersion = maintenanceVersion;
            MainDatabaseFilePath = mainDatabaseFilePath;
            DatabaseSize = databaseSize;
            EstimatedMaxTime = estimatedMaxTime;
            // MinimumOdsVersion is kept as the same Version instance the caller passed in; nothing
            // here compares it against the database.
            MinimumOdsVersion = minimumOdsVersion;
            DatabaseFileCount = databaseFileCount;
            LogDirectory = logDirectory;
            // MainDatabaseFilePath and CallerOrigin keep public setters, so unlike the other
            // values they can change after construction and readers should not cache them.
            CallerOrigin = callerOrigin;
        }

        /// <summary>
        /// Gets the selected maintenance version.
        /// </summary>
        public IMaintenanceVersion MaintenanceVersion { get; }

        /// <summary>
        /// Property of the main database file path selected from the database selector dialog.
        /// </summary>
        public string MainDatabaseFilePath { get; set; }

        /// <summary>
        /// Property for log directory.
        /// </summary>
        public string LogDirectory { get; }

        /// <summary>
        /// Caller origin.
        /// </summary>
        public MaintenanceCaller CallerOrigin { get; set; }

        /// <summary>
        /// Gets the minimum required ODS version.
        /// </summary>
        public Version MinimumOdsVersion { get; }

        /// <summary>
        /// Gets the estimated maximum time (in seconds).
        /// </summary>
        public double EstimatedMaxTime { get; }

        /// <summary>
        /// Gets the ODS size (in bytes).
        /// </summary>
        public long DatabaseSize { get; }

        /// <summary>
        /// Gets the nr of database files.
        /// </summary>
        public int DatabaseFileCount { get; }
    }
}
