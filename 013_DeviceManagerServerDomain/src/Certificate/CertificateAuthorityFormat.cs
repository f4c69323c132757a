/*
 * The three formats a certificate authority can take; Pfx is the default.
 */
namespace DeviceManagerServer.Domain.Certificate;

public enum CertificateAuthorityFormat
{
    Pfx,
    Pem,
    Der
}
