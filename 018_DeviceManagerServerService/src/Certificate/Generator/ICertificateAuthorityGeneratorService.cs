using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Generator;

/// <summary>
/// Creates a new CA from a specification.
/// </summary>
public interface ICertificateAuthorityGeneratorService
{
    CertificateAuthorityChain GenerateCertificateAuthority(CertificateAuthorityGenerationSpecification specification);
}
