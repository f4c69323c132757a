/*
 * Key algorithms paired with key sizes; Ecc384 is the zero, default value.
 */
namespace DeviceManagerServer.Domain.Certificate;

public enum CertificateKeyType
{
    Ecc384,
    Ecc256,
    Rsa4096,
    Rsa2048
}
