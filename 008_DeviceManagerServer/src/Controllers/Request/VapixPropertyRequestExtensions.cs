/*
 * Turns an incoming VAPIX property request into a new VapixProperty entity. Each field is copied
 * one-to-one, with no validation or conversion.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public static class VapixPropertyRequestExtensions
{
    /// <summary>
    /// Device is left null behind the null-forgiving operator, and only DeviceId links the entity
    /// to a device. Any code that reads Device must set or load it first.
    /// </summary>
    public static VapixProperty ToVapixProperty(this VapixPropertyRequest request) =>
        new()
        {
            DeviceId = request.DeviceId,
            HardwareId = request.HardwareId,
            Architecture = request.Architecture,
            HttpApiVersionText = request.HttpApiVersionText,
            EmbeddedDevelopmentVersionText = request.EmbeddedDevelopmentVersionText,
            HasMetadataApplication = request.HasMetadataApplication,
            HasMetadataStreamingText = request.HasMetadataStreamingText,
            HasOnvifText = request.HasOnvifText,
            RecordingDefaultDiskId = request.RecordingDefaultDiskId,
            MotionText = request.MotionText,
            UpnpFriendlyName = request.UpnpFriendlyName,
            ImageSourceMotionDetectionText = request.ImageSourceMotionDetectionText,
            ImageMotionDetectionText = request.ImageMotionDetectionText,
            HasFailoverRecordingText = request.HasFailoverRecordingText,
            Device = null!,
        };
}
