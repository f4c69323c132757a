/*
 * Binds a device's certificate settings and copies them into a DeviceCertificateSetting entity.
 * The nullable flags keep null through the mapping, so a missing value stays distinct from false.
 * DeviceId must be set when the object is created, and the Device navigation is always left null.
 */
using System;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public sealed class DeviceCertificateSettingRequest
{
    public required int DeviceId { get; set; }
    public bool? IsDot1XEnabled { get; set; }
    public bool? IsDot1XSupported { get; set; }
    public bool? IsHttpsEnabled { get; set; }
    public bool? IsHttpsSupported { get; set; }
    public string? Dot1XClientCertificateIdentity { get; set; }
    public string? HttpsServerCertificateIdentity { get; set; }
    /// <summary>
    /// Not nullable, so an omitted value binds as 0 and is copied as 0.
    /// </summary>
    public int MaxEapolVersionSupported { get; set; }
    public DateTime? SoonestNotAfter { get; set; }
}

public static class DeviceCertificateSettingRequestExtensions
{
    public static DeviceCertificateSetting ToDeviceCertificateSetting(this DeviceCertificateSettingRequest request)
    {
        // Device is left null; the link to a device is carried by DeviceId alone.
        return new DeviceCertificateSetting
        {
            DeviceId = request.DeviceId,
            IsDot1XEnabled = request.IsDot1XEnabled,
            IsDot1XSupported = request.IsDot1XSupported,
            IsHttpsEnabled = request.IsHttpsEnabled,
            IsHttpsSupported = request.IsHttpsSupported,
            Dot1XClientCertificateIdentity = request.Dot1XClientCertificateIdentity,
            HttpsServerCertificateIdentity = request.HttpsServerCertificateIdentity,
            MaxEapolVersionSupported = request.MaxEapolVersionSupported,
            SoonestNotAfter = request.SoonestNotAfter,
            Device = null
        };
    }
}
