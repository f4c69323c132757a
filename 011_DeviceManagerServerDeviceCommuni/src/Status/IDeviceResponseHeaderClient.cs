using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Status;

/// <summary>
/// A client for the device http response headers.
/// </summary>
public interface IDeviceResponseHeaderClient
{
    /// <summary>
    /// Gets information about whether the device has been factory-defaulted.
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>True if the device requires setup, otherwise false.</returns>
    Task<bool> IsSetupRequiredAsync(ConnectInfo connectInfo, CancellationToken ct);
}
