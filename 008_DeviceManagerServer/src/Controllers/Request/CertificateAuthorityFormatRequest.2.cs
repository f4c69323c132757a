/*
 * Lists three certificate encodings a request can pick: PFX, PEM and DER.
 */
namespace DeviceManagerServer.Controllers.Request;

public enum CertificateAuthorityFormatRequest
{
    Pfx,
    Pem,
    Der
}
