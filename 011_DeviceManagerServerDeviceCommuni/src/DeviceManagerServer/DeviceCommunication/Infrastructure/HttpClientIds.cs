namespace DeviceManagerServer.DeviceCommunication.Infrastructure;

/// <summary>
/// Collection of HTTP client IDs
/// </summary>
public static class HttpClientIds
{
    /// <summary>
    /// The name the device HttpClient is registered under; it has to match that registration or
    /// CreateClient gives an unconfigured client.
    /// </summary>
    public static string Device => "deviceClient";
}
