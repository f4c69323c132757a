/*
 * Exposes the Vapix properties stored for a device to clients. Most values are strings, while
 * HasMetadataApplication stays a nullable boolean. The extension copies every field one to one
 * into a new response without parsing or defaulting, so the response mirrors the stored entity
 * exactly.
 */
namespace DeviceManagerServer.Controllers.Response
{
    public class VapixPropertyResponse
    {
        public int? DeviceId { get; set; }
        public string? HardwareId { get; set; }
        public string? Architecture { get; set; }
        public string? HttpApiVersionText { get; set; }
        public string? EmbeddedDevelopmentVersionText { get; set; }
        /// <summary>
        /// The only flag kept as a bool; null and false stay distinct in the response.
        /// </summary>
        public bool? HasMetadataApplication { get; set; }
        /// <summary>
        /// Kept as a string, not a bool, so clients interpret the stored text themselves.
        /// </summary>
        public string? HasMetadataStreamingText { get; set; }
        public string? HasOnvifText { get; set; }
        public string? RecordingDefaultDiskId { get; set; }
        public string? MotionText { get; set; }
        public string? UpnpFriendlyName { get; set; }
        public string? ImageSourceMotionDetectionText { get; set; }
        public string? ImageMotionDetectionText { get; set; }
        public string? HasFailoverRecordingText { get; set; }
    }

    public static class VapixPropertyResponseExtensions
    {
        /// <summary>
        /// Throws if vapixProperty is null; nothing is converted, so text values such as
        /// HasOnvifText reach clients exactly as stored.
        /// </summary>
        public static VapixPropertyResponse ToVapixPropertyResponse(this Models.Entities.VapixProperty vapixProperty)
        {
            return new VapixPropertyResponse
            {
                DeviceId = vapixProperty.DeviceId,
                HardwareId = vapixProperty.HardwareId,
                Architecture = vapixProperty.Architecture,
                HttpApiVersionText = vapixProperty.HttpApiVersionText,
                EmbeddedDevelopmentVersionText = vapixProperty.EmbeddedDevelopmentVersionText,
                HasMetadataApplication = vapixProperty.HasMetadataApplication,
                HasMetadataStreamingText = vapixProperty.HasMetadataStreamingText,
                HasOnvifText = vapixProperty.HasOnvifText,
                RecordingDefaultDiskId = vapixProperty.RecordingDefaultDiskId,
                MotionText = vapixProperty.MotionText,
                UpnpFriendlyName = vapixProperty.UpnpFriendlyName,
                ImageSourceMotionDetectionText = vapixProperty.ImageSourceMotionDetectionText,
                ImageMotionDetectionText = vapixProperty.ImageMotionDetectionText,
                HasFailoverRecordingText = vapixProperty.HasFailoverRecordingText
            };
        }
    }
}
