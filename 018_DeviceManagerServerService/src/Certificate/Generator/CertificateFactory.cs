/*
 * Maps a key choice to a certificate handler. The enum overload gives ECC on the P-384 or P-256
 * curve, or RSA at 4096 or 2048 bits, and throws ArgumentException for any other value.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Generator;

public class CertificateFactory : ICertificateFactory
{
    public ICertificateHandler GenerateCertificateHandler(CertificateKeyType type)
    {
        return type switch
        {
            CertificateKeyType.Ecc384 => new EccCertificateHandler(ECCurve.NamedCurves.nistP384),
            CertificateKeyType.Ecc256 => new EccCertificateHandler(ECCurve.NamedCurves.nistP256),
            CertificateKeyType.Rsa4096 => new RsaCertificateHandler(4096),
            CertificateKeyType.Rsa2048 => new RsaCertificateHandler(2048),
            _ => throw new ArgumentException("Certificate key type unknown!")
        };
    }

    public ICertificateHandler GenerateCertificateHandler(X509Certificate2 certificate)
    {
        // A certificate without an ECDSA public key gets a 4096-bit RSA handler and any ECDSA one
        // gets P-256, whatever its actual key size or curve.
        if (certificate.GetECDsaPublicKey() is null)
        {
            return new RsaCertificateHandler(4096);
        }
        return new EccCertificateHandler(ECCurve.NamedCurves.nistP256);
    }
}
