/*
 * Holds properties reported for one device, keyed by the required DeviceId. Most capability
 * fields, including every one ending in Text, are kept as raw strings, and only
 * HasMetadataApplication is typed as a bool. No conversion to an entity is defined here.
 */
using DeviceManagerServer.Models.Entities;
namespace DeviceManagerServer.Controllers.Request;

public class VapixPropertyRequest
{
    public required int DeviceId { get; set; }
    public string? HardwareId { get; set; }
    public string? Architecture { get; set; }
    public string? HttpApiVersionText { get; set; }
    public string? EmbeddedDevelopmentVersionText { get; set; }
    public bool? HasMetadataApplication { get; set; }
    public string? HasMetadataStreamingText { get; set; }
    public string? HasOnvifText { get; set; }
    public string? RecordingDefaultDiskId { get; set; }
    public string? MotionText { get; set; }
    public string? UpnpFriendlyName { get; set; }
    public string? ImageSourceMotionDetectionText { get; set; }
    public string? ImageMotionDetectionText { get; set; }
    public string? HasFailoverRecordingText { get; set; }
}
