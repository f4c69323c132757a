/*
 * Shape of the legacy Dot1X settings JSON, which migration reads once and merges into the current
 * Dot1X settings.
 */
namespace DeviceManagerServer.Extensions.Entities;

public class LegacyDot1XSettings
{
    public int EapolVersion { get; set; }
    public int EapIdentityType { get; set; }
    public required string CustomEapIdentity { get; set; }
    public int CommonNameSyntax { get; set; }
    public byte[] CACertificate { get; set; } = [];
}
