/*
 * Restarts a device with a plain GET to a fixed admin CGI path relative to the device address. It
 * checks only the HTTP status and does not read the body. A non-success status becomes a
 * DeviceCommunicationException carrying that status.
 */
using System.Net;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Restart;

public class AdminCgiRestartClient : IRestartClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private const string UriPath = "/axis-cgi/admin/restart.cgi";

    public AdminCgiRestartClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task RestartDeviceAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = _httpClientFactory.CreateClient(HttpClientIds.Device);

        var requestUri = new Uri(connectInfo.Uri, UriPath);
        var response = await httpClient.GetAsync(requestUri, ct);

        if (!response.IsSuccessStatusCode)
        {
            DeviceCommunicationErrorCode errorCode;
            try
            {
                errorCode = new DeviceCommunicationErrorCode(response.StatusCode);
            }
            catch (ArgumentOutOfRangeException)
            {
                // If the error code type rejects the received status, BadRequest is reported
                // instead, so a failed restart still ends in a DeviceCommunicationException.
                errorCode = new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest);
            }
            throw new DeviceCommunicationException(errorCode);
        }
    }
}
