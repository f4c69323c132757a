namespace DatabaseMaintenance
{
    /// <summary>
    /// Maintenance Parameters.
    /// </summary>
    public class MaintenanceParameters
    {
        /// <summary>
        /// Initialize a new instance of <see cref="MaintenanceParameters"/>.
        /// </summary>
        /// <param name="databaseFilePath">Selected database file path.</param>
        /// <param name="logDirectory">Log directory path.</param>
        /// <param name="callerOrigin">Caller origin.</param>
        public MaintenanceParameters(
            string databaseFilePath,
            string logDirectory,
            MaintenanceCaller callerOrigin)
        {
            // Values are stored unchecked; a null or relative path reaches whatever maintenance
            // step consumes these parameters.
            LogDirectory = logDirectory;
            CallerOrigin = callerOrigin;
            DatabaseFilePath = databaseFilePath;
        }

        /// <summary>
        /// Gets the selected database file path.
        /// </summary>
        public string DatabaseFilePath { get; }

        /// <summary>
        /// Gets the log directory path.
        /// </summary>
        public string LogDirectory { get; }

        /// <summary>
        /// Gets the caller origin.
        /// </summary>
        public MaintenanceCaller CallerOrigin { get; }
    }
}
