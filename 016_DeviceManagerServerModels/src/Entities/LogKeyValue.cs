namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>LogKeyValue</c>
    /// </summary>
    public class LogKeyValue
    {
        /// <summary>
        /// Represents Column: <c>KeyValueId</c>
        /// </summary>
        public int KeyValueId { get; set; }

        /// <summary>
        /// Represents Column: <c>Key</c>
        /// </summary>
        public int? Key { get; set; }

        /// <summary>
        /// Represents Column: <c>Value</c>
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// Represents Column: <c>LogId</c>
        /// </summary>
        public int? LogId { get; set; }

        /// <summary>
        /// Parent log entry; null when LogId is null. Key is an int code, not a string name.
        /// </summary>
        public virtual LogObject? Log { get; set; }
    }
}
