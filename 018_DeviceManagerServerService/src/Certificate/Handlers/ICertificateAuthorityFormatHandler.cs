/*
 * Declares import of a CA chain from file bytes with a passphrase, and export to a string with or
 * without the private key.
 */
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Handlers;

public interface ICertificateAuthorityFormatHandler
{
    CertificateAuthorityChain Import(byte[] fileContent, string passPhrase);
    string Export(CertificateAuthorityChain certificateContainer, bool withPrivateKey);
}
