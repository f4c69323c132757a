namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>KeyValue</c>
    /// </summary>
    public class KeyValue
    {
        /// <summary>
        /// Represents Column: <c>Key</c>
        /// </summary>
        public string Key { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>Value</c>
        /// </summary>
        public string? Value { get; set; }
    }
}
