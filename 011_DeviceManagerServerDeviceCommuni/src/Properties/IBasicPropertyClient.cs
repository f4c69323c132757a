using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Properties;

/// <summary>
/// A client for the device "mediaclip http api" interface /axis-cgi/mediaclip.cgi.
/// </summary>
public interface IBasicPropertyClient
{
    /// <summary>
    /// Gets the basic properties and currently logged-in user from the device without requiring authentication.
    /// Use the '/axis-cgi/param.cgi' endpoint instead of this, whenever possible. 
    /// Use this endpoint only as a fallback when this client reports that privileged credentials are missing.
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>Device basic properties including RTSP port and currently logged-in user information.</returns>
    Task<BasicProperties> GetBasicAnonymousPropertiesAsync(ConnectInfo connectInfo, CancellationToken ct);
}
