namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>LogAppSetting</c>
    /// </summary>
    public class LogAppSetting
    {
        /// <summary>
        /// Represents Column: <c>SettingId</c>
        /// </summary>
        public int SettingId { get; set; }

        /// <summary>
        /// Represents Column: <c>DbKey</c>
        /// </summary>
        public string DbKey { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>DbValue</c>
        /// </summary>
        public string? DbValue { get; set; }
    }
}
