/*
 * Carries VAPIX properties reported for a device. Most are kept as text, and only
 * Hasmetadataapplication is a bool. ToEntity copies each one into a new VapixProperty.
 */
using DeviceManagerServer.Models.Entities;
namespace DeviceManagerServer.Controllers.Dtos;

public class VapixPropertyDto
{
    public int DeviceId { get; set; }

    public string? Hardwareid { get; set; }

    public string? Architecture { get; set; }

    public string? Httpapiversiontext { get; set; }

    public string? Embeddeddevelopmentversiontext { get; set; }

    public bool? Hasmetadataapplication { get; set; }

    public string? Hasmetadatastreamingtext { get; set; }

    public string? Hasonviftext { get; set; }

    public string? Recordingdefaultdiskid { get; set; }

    public string? Motiontext { get; set; }

    public string? Upnpfriendlyname { get; set; }

    public string? Imagesourcemotiondetectiontext { get; set; }

    public string? Imagemotiondetectiontext { get; set; }

    public string? Hasfailoverrecordingtext { get; set; }

    /// <summary>
    /// Each DTO property goes to the entity property with the same letters in a different case,
    /// such as Hardwareid to HardwareId. A property added to the DTO reaches the entity only if it
    /// is also assigned here, and any entity member left out keeps its default.
    /// </summary>
    public VapixProperty ToEntity() => new()
    {
        DeviceId = DeviceId,
        HardwareId = Hardwareid,
        Architecture = Architecture,
        HttpApiVersionText = Httpapiversiontext,
        EmbeddedDevelopmentVersionText = Embeddeddevelopmentversiontext,
        HasMetadataApplication = Hasmetadataapplication,
        HasMetadataStreamingText = Hasmetadatastreamingtext,
        HasOnvifText = Hasonviftext,
        RecordingDefaultDiskId = Recordingdefaultdiskid,
        MotionText = Motiontext,
        UpnpFriendlyName = Upnpfriendlyname,
        ImageSourceMotionDetectionText = Imagesourcemotiondetectiontext,
        ImageMotionDetectionText = Imagemotiondetectiontext,
        HasFailoverRecordingText = Hasfailoverrecordingtext,
    };
}
