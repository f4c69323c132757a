namespace DatabaseMaintenance
{
    /// <summary>
    /// Maintenance progress.
    /// </summary>
    public class MaintenanceProgress
    {
        /// <summary>
        /// Initialize a new instance of <see cref="MaintenanceProgress"/>.
        /// </summary>
        /// <param name="maintenanceProgressStep">Maintenance Progress Step.</param>
        /// <param name="output">Output parameters.</param>
        public MaintenanceProgress(MaintenanceProgressStep maintenanceProgressStep, params object[] output)
        {
            // With params, a call that passes no extra values yields an empty array rather than
            // null, so Output can be indexed by length without a null check unless null is passed
            // explicitly.
            MaintenanceProgressStep = maintenanceProgressStep;
            Output = output;
        }

        /// <summary>
        /// Gets the output.
        /// </summary>
        public object[] Output { get; }

        /// <summary>
        /// gets the maintenance progress step.
        /// </summary>
        public MaintenanceProgressStep MaintenanceProgressStep { get; }
    }
}
