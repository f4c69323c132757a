namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>DeviceWarranty</c>
    /// </summary>
    public class DeviceWarranty
    {
        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int? DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>StartDate</c>
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Represents Column: <c>ExpireDate</c>
        /// </summary>
        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// Represents Column: <c>ExpireDateExtended</c>
        /// </summary>
        public bool? ExpireDateExtended { get; set; }

        /// <summary>
        /// Represents Column: <c>LastSync</c>
        /// </summary>
        public DateTime? LastSync { get; set; }

        /// <summary>
        /// Represents Column: <c>PendingReadyTime</c>
        /// </summary>
        public DateTime? PendingReadyTime { get; set; }

        /// <summary>
        /// Represents Column: <c>WarrantyYears</c>
        /// </summary>
        public int? WarrantyYears { get; set; }

        /// <summary>
        /// Represents Column: <c>RmaReplacement</c>
        /// </summary>
        public bool? RmaReplacement { get; set; }

        /// <summary>
        /// Represents Column: <c>NoWarrantyInfo</c>
        /// </summary>
        public bool? NoWarrantyInfo { get; set; }

        /// <summary>
        /// Nullable along with DeviceId. Every warranty field is nullable, so a missing value means
        /// unknown rather than false or zero, and callers must tell the two apart.
        /// </summary>
        public virtual Device? Device { get; set; }
    }
}
