/*
 * Handles a single bare certificate. Import loads one certificate without a private key and
 * ignores the pass phrase, and export writes only the chain endpoint as unwrapped Base64, ignoring
 * withPrivateKey.
 */
using System.Security.Cryptography.X509Certificates;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Handlers;

public class DerCertificateAuthorityFormatHandler : ICertificateAuthorityFormatHandler
{
    public CertificateAuthorityChain Import(byte[] fileContent, string passPhrase)
    {
        var cert = X509CertificateLoader.LoadCertificate(fileContent);
        return new CertificateAuthorityChain(new X509Certificate2Collection() { cert });
    }

    public string Export(CertificateAuthorityChain certificateContainer, bool withPrivateKey)
    {
        var certBytes = certificateContainer.ChainEndpoint.Export(X509ContentType.Cert);
        var base64 = Convert.ToBase64String(certBytes, Base64FormattingOptions.None);
        return base64;
    }

    public static bool CheckIfCertFormat(byte[] fileContents)
    {
        // Recognition looks only at the first two bytes, which must be 0x30 then 0x82.
        return fileContents[0] == 0x30 && fileContents[1] == 0x82;
    }
}
