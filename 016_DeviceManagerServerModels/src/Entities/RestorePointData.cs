namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>RestorePointData</c>
    /// </summary>
    public class RestorePointData
    {
        /// <summary>
        /// Represents Column: <c>RestorePointDeviceId</c>
        /// </summary>
        public required int RestorePointDeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>PluginType</c>
        /// </summary>
        public required int PluginType { get; set; }

        /// <summary>
        /// Represents Column: <c>Data</c>
        /// </summary>
        public required string Data { get; set; } = null!;

        /// <summary>
        /// Required, so object initializers must set this parent as well as RestorePointDeviceId;
        /// keep the two pointing to the same record.
        /// </summary>
        public required RestorePointDevice RestorePointDevice { get; set; } = null!;
    }
}
