using DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery.Dto;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery;

/// <summary>
/// A client for the device "http api" interface /axis-cgi/apidiscovery.cgi.
/// Introduced in AXIS OS 9.80.1, this endpoint allows applications to retrieve available API endpoint versions.
/// It replaces the deprecated and insecure properties.cgi endpoint.
/// </summary>
public interface IApiDiscoveryClient
{
    /// <summary>
    /// Get a versioned list of all present API endpoints.
    /// Endpoint: "/axis-cgi/apidiscovery.cgi".
    /// Method: "getApiList".
    /// API version 1.0 is adopted.
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>A collection of API endpoints and their corresponding version information.</returns>
    Task<IEnumerable<DeviceApiEndpointInfo>> GetApiEndpointVersionsAsync(ConnectInfo connectInfo, CancellationToken ct);

    /// <summary>
    /// Check that the device supports the required HTTP API version.
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <exception cref="DeviceCommunicationException">Thrown when the device reports a communication error.</exception>
    Task EnsureHttpApiVersionIsSupportedAsync(ConnectInfo connectInfo, CancellationToken ct);
}
