/*
 * Immutable TLS certificate settings and the common name syntax they use.
 */
using System.Collections.Generic;

namespace DeviceManagerServer.Domain.Certificate;

public enum TlsCommonNameSyntax
{
    Ip,
    Fqdn
}
/// <summary>
/// Record equality compares the List by reference, so two settings holding equal thumbprints are
/// still unequal.
/// </summary>
public record TlsSettings(
    bool IgnoreCertificateValidation,
    TlsCommonNameSyntax CommonNameSyntax,
    int ValidDays,
    CertificateThumbprint DefaultSigningThumbprint,
    List<CertificateThumbprint> VerificationThumbprint);
