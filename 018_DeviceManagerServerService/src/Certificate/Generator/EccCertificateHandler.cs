/*
 * Elliptic-curve handler: CA keys are generated on the configured curve, and certificates to be
 * signed must already carry an ECDSA public key; both requests hash with SHA-256.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Service.Certificate.Generator;

public class EccCertificateHandler : CertificateHandler
{
    /// <summary>
    /// The curve used only for new CA keys; signing requests reuse the key of the certificate
    /// passed in.
    /// </summary>
    private readonly ECCurve _curve;

    public EccCertificateHandler(ECCurve curve)
    {
        _curve = curve;
    }

    protected override CertificateRequest GetCertificateRequest(X500DistinguishedName distinguishedName,
        X509Certificate2 unsignedCertificate)
    {
        // The subject name comes from the distinguishedName argument.
        // Throws if the certificate holds no ECDSA key.
        return new CertificateRequest(distinguishedName,
            unsignedCertificate.GetECDsaPublicKey() ?? throw new InvalidOperationException(),
            HashAlgorithmName.SHA256);
    }

    protected override CertificateRequest
        GetCertificateAuthorityRequest(X500DistinguishedName distinguishedName)
    {
        // A new key pair is created on every call, so each generated CA gets its own key.
        var ecdsa = ECDsa.Create(_curve);
        return new CertificateRequest(
            distinguishedName,
            ecdsa,
            HashAlgorithmName.SHA256);
    }
}
