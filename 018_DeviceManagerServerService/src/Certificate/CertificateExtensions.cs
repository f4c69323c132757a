/*
 * Re-imports a certificate with new key storage flags by round-tripping it, with its key, through
 * PKCS#12 under a random one-off password.
 */
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Service.Certificate;

public static class CertificateExtensions
{
    public static X509Certificate2 CopyWithKeyStorageFlags(this X509Certificate2 certificate, X509KeyStorageFlags flags)
    {
        var password = Guid.NewGuid().ToString();
        return X509CertificateLoader.LoadPkcs12(certificate.ExportPkcs12(Pkcs12ExportPbeParameters.Default, password), password, flags);
    }
}
