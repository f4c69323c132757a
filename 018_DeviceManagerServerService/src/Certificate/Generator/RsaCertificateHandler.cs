/*
 * RSA handler: CA keys are generated at the configured key length, and certificates to be signed
 * must carry an RSA public key; requests use SHA-256 with PKCS#1 padding.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Service.Certificate.Generator;

public class RsaCertificateHandler : CertificateHandler
{
    /// <summary>
    /// Bit length for newly generated CA keys only, for example 2048; it does not affect
    /// certificates signed from an existing key.
    /// </summary>
    private readonly int _keyLength;

    public RsaCertificateHandler(int keyLength)
    {
        _keyLength = keyLength;
    }

    protected override CertificateRequest GetCertificateRequest(X500DistinguishedName distinguishedName,
        X509Certificate2 unsignedCertificate)
    {
        var certificateRequest =
            new CertificateRequest(
                distinguishedName,
                unsignedCertificate.GetRSAPublicKey() ?? throw new InvalidOperationException(),
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);

        return certificateRequest;
    }

    protected override CertificateRequest GetCertificateAuthorityRequest(X500DistinguishedName distinguishedName)
    {
        var rsa = RSA.Create(_keyLength);

        return new CertificateRequest(distinguishedName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    }
}
