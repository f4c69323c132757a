using DeviceManagerServer.Domain.Device;
using System.Net;

namespace DeviceManagerServer.DeviceCommunication.Service.User;

/// <summary>
/// Client interface for setting up device users.
/// </summary>
public interface IDeviceUserClient
{
    /// <summary>
    /// Perform the initial setup of the device by creating the primary user.
    /// Uses SOAP to create an administrator with the specified credentials.
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="credential">The username and password to create for the primary user.</param>
    /// <param name="ct">>The cancellation token used to cancel the request.</param>
    Task SetupInitialDeviceUserAsync(ConnectInfo connectInfo, NetworkCredential credential, CancellationToken ct);
}
