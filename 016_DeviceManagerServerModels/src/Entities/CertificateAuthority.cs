/*
 * Entity storing one certificate authority thumbprint, which the TLS and Dot1X settings reference.
 */
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Models.Entities;

public class CertificateAuthority
{
    public required string Thumbprint { get; set; }
}
