using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.StrictSecurityMode;

namespace DeviceManagerServer.DeviceCommunication.Service.StrictSecurityMode;

/// <summary>
/// Client interface for interacting with the device's strict HTTPS/security mode features.
/// </summary>
public interface IStrictSecurityModeClient
{
    /// <summary>
    /// Retrieves whether strict HTTPS/security mode is enabled on the device.
    /// Example request:
    /// http://[ip]/axis-cgi/param.cgi?action=list&amp;group=root.StrictHttps
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">>The cancellation token used to cancel the request.</param>
    /// <returns>The strict security mode status of the device.</returns>
    Task<StrictSecurityModeStatus> GetStrictSecurityModeStatusAsync(ConnectInfo connectInfo, CancellationToken ct);
}
