namespace DeviceManagerServer.Domain.StrictSecurityMode;

/// <summary>
/// Represents the security mode status of the DUT.
/// </summary>
public record StrictSecurityModeStatus(bool IsEnabled);
