/*
 * Restarts a device by posting a JSON reboot request to the firmware management CGI path, then
 * checks both the HTTP status and the error object in the reply body. Either kind of failure
 * becomes a DeviceCommunicationException whose code is the HTTP status or the device's numeric
 * error code, with BadRequest used when that value is rejected. A body that cannot be parsed gives
 * InternalServerError.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Restart.Dto;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Restart;

public class FirmwareManagementCgiRestartClient : IRestartClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private const string RestartCgiPath = "/axis-cgi/firmwaremanagement.cgi";

    public FirmwareManagementCgiRestartClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task RestartDeviceAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = _httpClientFactory.CreateClient(HttpClientIds.Device);
        var requestBody = new
        {
            apiVersion = "1.0",
            context = "adm5",
            method = "reboot"
        };

        var requestUri = new Uri(connectInfo.Uri, RestartCgiPath);
        var req = JsonContent.Create(requestBody);
        var response = await httpClient.PostAsync(requestUri, req, ct);

        if (!response.IsSuccessStatusCode)
        {
            DeviceCommunicationErrorCode errorCode;
            try
            {
                errorCode = new DeviceCommunicationErrorCode(response.StatusCode);
            }
            catch (ArgumentOutOfRangeException)
            {
                errorCode = new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest);
            }

            throw new DeviceCommunicationException(errorCode);
        }

        var content = await response.Content.ReadAsStringAsync(ct);
        try
        {
            var responseContent = JsonSerializer.Deserialize<RestartResponseBodyDto>(content);
            if (responseContent?.Error != null)
            {
                DeviceCommunicationErrorCode errorCode;
                try
                {
                    // The device's error code is cast straight to HttpStatusCode, so a code of 401
                    // becomes Unauthorized; a code the error type rejects becomes BadRequest.
                    errorCode = new DeviceCommunicationErrorCode((HttpStatusCode)responseContent.Error.Code);
                }
                catch (ArgumentOutOfRangeException)
                {
                    errorCode = new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest);
                }

                // This exception is not a JsonException, so it passes through the catch below
                // unchanged.
                throw new DeviceCommunicationException(errorCode);
            }
        }
        catch (JsonException)
        {
            // An empty or malformed body lands here; a body of the literal null deserializes to
            // null and counts as success.
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
        }
    }
}
