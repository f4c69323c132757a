/*
 * Asks a device for its firmware status by posting a JSON status request to a fixed CGI path, then
 * turns the reply into a FirmwareStatus. A non-success HTTP status becomes a
 * DeviceCommunicationException carrying BadRequest. An unreadable body, or one without a data
 * object, becomes the same exception carrying InternalServerError.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.FirmwareManagement;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.FirmwareManagement.Dto;
using Microsoft.Extensions.Http;

namespace DeviceManagerServer.DeviceCommunication.Service.FirmwareManagement;

public class FirmwareManagementClient(IHttpClientFactory httpClientFactory) : IFirmwareManagementClient
{
    private const string UriPath = "/axis-cgi/firmwaremanagement.cgi";

    public async Task<FirmwareStatus> GetFirmwareStatusAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);
        var uri = new Uri(connectInfo.Uri, UriPath);
        var body = JsonContent.Create(new
        {
            apiVersion = "1.0",
            method = "status",
        });

        var response = await httpClient.PostAsync(uri, body, ct);
        if (!response.IsSuccessStatusCode)
        {
            // Every non-success status, whatever its code, is reported as BadRequest, so the
            // device's actual status is not passed on.
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest)
            );
        }

        var result = await response.Content.ReadAsStringAsync(ct);
        try
        {
            var data = JsonSerializer.Deserialize<GetFirmwareStatusResponseDto>(result);
            // Deserialize returns null for a literal JSON null body, and "data": null satisfies
            // the required check, so both cases reach this branch.
            if (data?.Data == null)
            {
                throw new DeviceCommunicationException(
                    new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError)
                );
            }

            // Missing fields become empty strings, so FirmwareStatus gets no nulls from here; the
            // active version and part are read but not carried over.
            return new FirmwareStatus(
                ResetSource: data.Data.ResetSource ?? "",
                RollbackSource: data.Data.RollbackSource ?? "",
                RollbackReason: data.Data.RollbackReason ?? ""
            );
        }
        catch (NotSupportedException)
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError)
            );
        }
        catch (JsonException)
        {
            // Malformed JSON, or a body missing the required data key, raises JsonException and is
            // reported as InternalServerError, like an empty payload.
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError)
            );
        }
    }
}
