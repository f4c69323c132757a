/*
 * Holds a collection of CA certificates; ChainEndpoint is the first one, and First throws when the
 * collection is empty.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Domain.Certificate;

public record CertificateAuthorityChain(X509Certificate2Collection Certificates)
{
    public X509Certificate2 ChainEndpoint => Certificates.First();
}
