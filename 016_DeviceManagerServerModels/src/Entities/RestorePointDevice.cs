namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>RestorePointDevice</c>
    /// </summary>
    public class RestorePointDevice
    {
        /// <summary>
        /// Represents Column: <c>Id</c>
        /// </summary>
        public required int Id { get; set; }

        /// <summary>
        /// Represents Column: <c>DeviceModel</c>
        /// </summary>
        public string? DeviceModel { get; set; }

        /// <summary>
        /// Represents Column: <c>FirmwareVersion</c>
        /// </summary>
        public string? FirmwareVersion { get; set; }

        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public required int DeviceId { get; set; }

        /// <summary>
        /// Per-plugin data rows captured for this device snapshot.
        /// </summary>
        public virtual ICollection<RestorePointData> RestorePointData { get; set; } = new List<RestorePointData>();

        /// <summary>
        /// A snapshot can belong to several groups, and a group holds several device snapshots.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<RestorePointGroup> RestorePointGroups { get; set; } = new System.Collections.Generic.List<RestorePointGroup>();

        /// <summary>
        /// Device the snapshot was taken from; it must agree with DeviceId.
        /// </summary>
        public virtual Device Device { get; set; } = null!;
    }
}
