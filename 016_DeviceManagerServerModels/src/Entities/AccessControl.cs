namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>AccessControl</c>
    /// </summary>
    public class AccessControl
    {
        /// <summary>
        /// Represents Column: <c>AccessControlId</c>
        /// </summary>
        public int AccessControlId { get; set; }

        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Navigation to the owning device; null! only silences the nullable warning, so the value
        /// is set when Entity Framework Core loads or attaches the row.
        /// </summary>
        public virtual Device Device { get; set; } = null!;
    }
}
