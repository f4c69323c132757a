namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>JobLastRun</c>
    /// </summary>
    public class JobLastRun
    {
        /// <summary>
        /// Represents Column: <c>Key</c>
        /// </summary>
        public string Key { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>Timestamp</c>
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
