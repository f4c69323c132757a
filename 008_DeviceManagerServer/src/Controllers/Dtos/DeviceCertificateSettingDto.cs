/*
 * Carries a device's 802.1X and HTTPS certificate settings. ToEntity copies every field unchanged
 * into a new DeviceCertificateSetting, and null flags stay null, so an unknown supported or
 * enabled state stays distinct from false.
 */
using DeviceManagerServer.Models.Entities;
using System;

namespace DeviceManagerServer.Controllers.Dtos;

public class DeviceCertificateSettingDto
{
    public int DeviceId { get; set; }

    public bool? IsDot1XEnabled { get; set; }

    public bool? IsDot1XSupported { get; set; }

    public bool? IsHttpsEnabled { get; set; }

    public bool? IsHttpsSupported { get; set; }

    public string? Dot1XClientCertificateIdentity { get; set; }

    public string? HttpsServerCertificateIdentity { get; set; }

    public int MaxEapolVersionSupported { get; set; }

    public DateTime? SoonestNotAfter { get; set; }

    /// <summary>
    /// Each call builds a new entity. Any entity member not assigned here keeps its default.
    /// </summary>
    public DeviceCertificateSetting ToEntity() => new()
    {
        DeviceId = DeviceId,
        IsDot1XEnabled = IsDot1XEnabled,
        IsDot1XSupported = IsDot1XSupported,
        IsHttpsEnabled = IsHttpsEnabled,
        IsHttpsSupported = IsHttpsSupported,
        Dot1XClientCertificateIdentity = Dot1XClientCertificateIdentity,
        HttpsServerCertificateIdentity = HttpsServerCertificateIdentity,
        MaxEapolVersionSupported = MaxEapolVersionSupported,
        SoonestNotAfter = SoonestNotAfter,
    };
}
