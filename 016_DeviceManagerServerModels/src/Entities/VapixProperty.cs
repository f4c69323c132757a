namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>VapixProperty</c>
    /// </summary>
    public class VapixProperty
    {
        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int? DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>HardwareId</c>
        /// </summary>
        public string? HardwareId { get; set; }

        /// <summary>
        /// Represents Column: <c>Architecture</c>
        /// </summary>
        public string? Architecture { get; set; }

        /// <summary>
        /// Represents Column: <c>HttpApiVersionText</c>
        /// </summary>
        public string? HttpApiVersionText { get; set; }

        /// <summary>
        /// Represents Column: <c>EmbeddedDevelopmentVersionText</c>
        /// </summary>
        public string? EmbeddedDevelopmentVersionText { get; set; }

        /// <summary>
        /// Represents Column: <c>HasMetadataApplication</c>
        /// </summary>
        public bool? HasMetadataApplication { get; set; }

        /// <summary>
        /// Represents Column: <c>HasMetadataStreamingText</c>
        /// </summary>
        public string? HasMetadataStreamingText { get; set; }

        /// <summary>
        /// Represents Column: <c>HasOnvifText</c>
        /// </summary>
        public string? HasOnvifText { get; set; }

        /// <summary>
        /// Represents Column: <c>RecordingDefaultDiskId</c>
        /// </summary>
        public string? RecordingDefaultDiskId { get; set; }

        /// <summary>
        /// Represents Column: <c>MotionText</c>
        /// </summary>
        public string? MotionText { get; set; }

        /// <summary>
        /// Represents Column: <c>UpnpFriendlyName</c>
        /// </summary>
        public string? UpnpFriendlyName { get; set; }

        /// <summary>
        /// Represents Column: <c>ImageSourceMotionDetectionText</c>
        /// </summary>
        public string? ImageSourceMotionDetectionText { get; set; }

        /// <summary>
        /// Represents Column: <c>ImageMotionDetectionText</c>
        /// </summary>
        public string? ImageMotionDetectionText { get; set; }

        /// <summary>
        /// Represents Column: <c>HasFailoverRecordingText</c>
        /// </summary>
        public string? HasFailoverRecordingText { get; set; }

        /// <summary>
        /// Nullable along with DeviceId. Several capabilities are kept as raw text ending in Text,
        /// not booleans, so code must parse them before use; null means the value was never read.
        /// HasMetadataApplication is the only flag kept as a bool, and null there still means
        /// unknown rather than false.
        /// </summary>
        public virtual Device? Device { get; set; }
    }
}
