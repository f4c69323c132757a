/*
 * Tags certificate authority failures; numbering starts at 1, so the default 0 matches no tag.
 */
namespace DeviceManagerServer.Service.Certificate;

public enum CertificateAuthorityErrorTag
{
    InvalidFileFormat = 1,
    WrongPassword,
    InvalidCertificateAuthority,
    HasNoPrivateKey,
}
