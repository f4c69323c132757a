/*
 * Defines the certificate authority file formats a client may request and converts them. A string
 * is parsed case-insensitively into the enum, then mapped either to the domain format or to a
 * lowercase file extension. Both mappings throw NotSupportedException for any value outside the
 * three named members.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace DeviceManagerServer.Controllers.Request;

public enum CertificateAuthorityFormatRequest
{
    Pfx,
    Pem,
    Der
}

public static class CertificateAuthorityFormatRequestExtensions
{
    /// <summary>
    /// Enum.TryParse also accepts numeric strings, so IsDefined rejects values with no member:
    /// "PEM" and "pem" both yield Pem and true, while "7" yields false.
    /// </summary>
    public static bool TryParseCertificateAuthorityFormatRequest(this string s, out CertificateAuthorityFormatRequest result)
    {
        return Enum.TryParse(s, true, out result) && Enum.IsDefined(result);
    }

    public static Domain.Certificate.CertificateAuthorityFormat ToCertificateAuthorityFormat(
        this CertificateAuthorityFormatRequest format
        )
    {
        return format switch
        {
            CertificateAuthorityFormatRequest.Pfx => Domain.Certificate.CertificateAuthorityFormat.Pfx,
            CertificateAuthorityFormatRequest.Pem => Domain.Certificate.CertificateAuthorityFormat.Pem,
            CertificateAuthorityFormatRequest.Der => Domain.Certificate.CertificateAuthorityFormat.Der,
            _ => throw new NotSupportedException($"Certificate authority format {format} is not supported.")
        };
    }

    public static string ToFileExtension(this CertificateAuthorityFormatRequest format)
    {
        return format switch
        {
            CertificateAuthorityFormatRequest.Pfx => "pfx",
            CertificateAuthorityFormatRequest.Pem => "pem",
            CertificateAuthorityFormatRequest.Der => "der",
            _ => throw new NotSupportedException($"Certificate authority format {format} is not supported.")
        };
    }
}
