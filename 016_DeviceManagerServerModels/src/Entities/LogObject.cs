namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>LogObject</c>
    /// </summary>
    public class LogObject
    {
        /// <summary>
        /// Represents Column: <c>LogId</c>
        /// </summary>
        public int LogId { get; set; }

        /// <summary>
        /// Represents Column: <c>TimeStamp</c>
        /// </summary>
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        /// Represents Column: <c>LogType</c>
        /// </summary>
        public int? LogType { get; set; }

        /// <summary>
        /// Key/value detail rows for this log entry. The empty list is a default, not proof the
        /// entry has no details.
        /// </summary>
        public virtual ICollection<LogKeyValue> LogKeyValues { get; set; } = new List<LogKeyValue>();
    }
}
