/*
 * Entity holding Dot1X settings: EAPOL version, EAP identity choice and custom identity,
 * certificate common name syntax and valid days, an optional default signing authority and a list
 * of verification authorities.
 */
using DeviceManagerServer.Domain.Certificate;
using System.Collections.ObjectModel;

namespace DeviceManagerServer.Models.Entities;

public class Dot1XSetting
{

    public int Id { get; set; }
    public int EapolVersion { get; set; }
    public Dot1XEapIdentityType EapIdentityType { get; set; }
    public required string CustomEapIdentity { get; set; }
    public Dot1XCommonNameSyntax CommonNameSyntax { get; set; }
    public int ValidDays { get; set; }
    public string? DefaultSigningThumbprintId { get; set; }
    public CertificateAuthority? DefaultSigningThumbprint { get; set; }
    /// <summary>
    /// Initialized empty so authorities can be added without a null check.
    /// </summary>
    public Collection<CertificateAuthority> VerificationThumbprint { get; set; } = new();

}
