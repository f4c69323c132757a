using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Properties;

/// <summary>
/// A client for the device "http api" interface /axis-cgi/param.cgi.
/// </summary>
public interface INetworkPropertiesClient
{
    /// <summary>
    /// Gets the network properties of the specified device including network access and interface configuration.
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the request.</param>
    /// <returns>Device network properties including network access settings and interface configurations.</returns>
    Task<NetworkProperties> GetNetworkPropertiesAsync(ConnectInfo connectInfo, CancellationToken cancellationToken);
}
