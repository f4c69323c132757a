/*
 * Defines the response for a device's certificate settings, and an extension method that copies
 * the matching DeviceCertificateSetting entity into it field by field.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public class DeviceCertificateSettingResponse
{
    public int? DeviceId { get; set; }
    public bool? IsDot1XEnabled { get; set; }
    public bool? IsDot1XSupported { get; set; }
    public bool? IsHttpsEnabled { get; set; }
    public bool? IsHttpsSupported { get; set; }
    public string? Dot1XClientCertificateIdentity { get; set; }
    public string? HttpsServerCertificateIdentity { get; set; }
    /// <summary>
    /// This is the only non-nullable member besides none, so a response always carries a version
    /// number, which is zero when the source has none to give.
    /// </summary>
    public int MaxEapolVersionSupported { get; set; }
    public DateTime? SoonestNotAfter { get; set; }
}

public static class DeviceCertificateSettingResponseExtensions
{
    public static DeviceCertificateSettingResponse ToDeviceCertificateSettingResponse(this DeviceCertificateSetting d)
    {
        // Copies values straight across with no conversion, so null flags and identities from the
        // entity stay null in the response.
        return new DeviceCertificateSettingResponse
        {
            DeviceId = d.DeviceId,
            IsDot1XEnabled = d.IsDot1XEnabled,
            IsDot1XSupported = d.IsDot1XSupported,
            IsHttpsEnabled = d.IsHttpsEnabled,
            IsHttpsSupported = d.IsHttpsSupported,
            Dot1XClientCertificateIdentity = d.Dot1XClientCertificateIdentity,
            HttpsServerCertificateIdentity = d.HttpsServerCertificateIdentity,
            MaxEapolVersionSupported = d.MaxEapolVersionSupported,
            SoonestNotAfter = d.SoonestNotAfter,
        };
    }
}
