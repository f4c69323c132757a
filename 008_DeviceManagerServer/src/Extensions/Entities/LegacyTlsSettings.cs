/*
 * Shape of the legacy TLS settings JSON read during migration.
 */
namespace DeviceManagerServer.Extensions.Entities;

public class LegacyTlsSettings
{
    public bool IgnoreCertificateValidation { get; set; }
    public int CommonNameSyntax { get; set; }
}
