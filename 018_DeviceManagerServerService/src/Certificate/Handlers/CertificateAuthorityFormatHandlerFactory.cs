/*
 * Chooses the import or export handler for certificate authority data, either from an explicit
 * format value or by probing the raw file bytes.
 */
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Handlers;

public static class CertificateAuthorityFormatHandlerFactory
{
    public static ICertificateAuthorityFormatHandler Create(CertificateAuthorityFormat format)
    {
        // Any format outside Pfx, Der and Pem throws NotSupportedException.
        return format switch
        {
            CertificateAuthorityFormat.Pfx => new PfxCertificateAuthorityFormatHandler(),
            CertificateAuthorityFormat.Der => new DerCertificateAuthorityFormatHandler(),
            CertificateAuthorityFormat.Pem => new PemCertificateAuthorityFormatHandler(),
            _=> throw new NotSupportedException($"Certificate authority format {format} is not supported.")
        };
    }

    /// <summary>
    /// Probes run in a fixed order: PEM text, then a full PKCS#12 decode, then the DER handler's
    /// two-byte prefix test. Because that last test is the loosest, a file that decodes as PKCS#12
    /// is never handed to the DER handler. A file failing all three throws ArgumentException.
    /// </summary>
    public static ICertificateAuthorityFormatHandler Create(byte[] fileContents)
    {
        PemCertificateAuthorityFormatHandler pemHandler = new PemCertificateAuthorityFormatHandler();
        if (PemCertificateAuthorityFormatHandler.CheckIfPemFormat(fileContents))
        {
            return pemHandler;
        }

        PfxCertificateAuthorityFormatHandler pfxHandler = new PfxCertificateAuthorityFormatHandler();
        if (PfxCertificateAuthorityFormatHandler.CheckIfPfxFormat(fileContents))
        {
            return pfxHandler;
        }

        DerCertificateAuthorityFormatHandler derHandler = new DerCertificateAuthorityFormatHandler();
        if (DerCertificateAuthorityFormatHandler.CheckIfCertFormat(fileContents))
        {
            return derHandler;
        }

        throw new ArgumentException("File contents do not match any supported certificate authority format.", nameof(fileContents));
    }
}
