/*
 * Declares management of stored certificate authority chains, looked up and deleted by thumbprint.
 */
using System.Security.Cryptography.X509Certificates;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate;

public interface ICertificateAuthorityService
{
    IEnumerable<CertificateAuthorityChain> GetAll();
    CertificateAuthorityChain GetChain(CertificateThumbprint thumbprint);
    /// <summary>
    /// Besides generation, chains can be imported from file bytes protected by a passphrase, and
    /// exported in a chosen format with or without the private key.
    /// </summary>
    CertificateAuthorityChain GenerateCertificateAuthority(CertificateAuthorityGenerationSpecification specification);
    bool Delete(CertificateThumbprint thumbprint);
    CertificateAuthorityChain AddFromFile(byte[] fileContent, string passPhrase);
    string Export(CertificateAuthorityChain certificateChain, CertificateAuthorityFormat format, bool withPrivateKey);
}
