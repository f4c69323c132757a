using System.Security.Cryptography.X509Certificates;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Generator;

/// <summary>
/// Chooses a handler from a key type or from an existing certificate.
/// </summary>
public interface ICertificateFactory
{
    ICertificateHandler GenerateCertificateHandler(CertificateKeyType type);
    ICertificateHandler GenerateCertificateHandler(X509Certificate2 certificate);
}
