/*
 * Entity holding TLS settings: a flag to skip certificate validation, plus the common name syntax,
 * valid days, signing and verification authority fields that the Dot1X settings also have.
 */
using System.Collections.ObjectModel;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Models.Entities;

public class TlsSetting
{

    public int Id { get; set; }
    public bool IgnoreCertificateValidation { get; set; } = false;

    public TlsCommonNameSyntax CommonNameSyntax { get; set; }
    public int ValidDays { get; set; }
    public string? DefaultSigningThumbprintId { get; set; }
    public CertificateAuthority? DefaultSigningThumbprint { get; set; }
    public Collection<CertificateAuthority> VerificationThumbprint { get; set; } = new();
}
