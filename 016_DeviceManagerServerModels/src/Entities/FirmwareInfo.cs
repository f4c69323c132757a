namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>FirmwareInfo</c>
    /// </summary>
    public class FirmwareInfo
    {
        /// <summary>
        /// Represents Column: <c>FirmwareInfoId</c>
        /// </summary>
        public int FirmwareInfoId { get; set; }

        /// <summary>
        /// Represents Column: <c>FirmwareId</c>
        /// </summary>
        public int? FirmwareId { get; set; }

        /// <summary>
        /// Represents Column: <c>IsLocal</c>
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// Represents Column: <c>Hash</c>
        /// </summary>
        public string? Hash { get; set; }

        /// <summary>
        /// Represents Column: <c>Track</c>
        /// </summary>
        public string? Track { get; set; }

        /// <summary>
        /// Represents Column: <c>HardwareIds</c>
        /// </summary>
        public string? HardwareIds { get; set; }

        /// <summary>
        /// Represents Column: <c>FirmwareVersion</c>
        /// </summary>
        public string? FirmwareVersion { get; set; }

        /// <summary>
        /// Represents Column: <c>FirmwareStatus</c>
        /// </summary>
        public int FirmwareStatus { get; set; }

        /// <summary>
        /// Represents Column: <c>DownloadPath</c>
        /// </summary>
        public string? DownloadPath { get; set; }

        /// <summary>
        /// Represents Column: <c>FilePath</c>
        /// </summary>
        public string? FilePath { get; set; }

        /// <summary>
        /// Represents Column: <c>FileSize</c>
        /// </summary>
        public long? FileSize { get; set; }
    }
}
