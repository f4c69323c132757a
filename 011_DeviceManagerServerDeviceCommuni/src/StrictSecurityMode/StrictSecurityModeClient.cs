/*
 * Reads a device's strict security mode by posting a JSON getConfigurations request, API version
 * 1.10, to the firmware management CGI. The reply is mapped to a StrictSecurityModeStatus.
 * Transport failures and non-success statuses become a DeviceCommunicationException with
 * BadRequest. An error object, missing data or unparseable JSON become one with NotImplemented. An
 * empty or absent strictSecurityMode value returns null instead of a status. The HttpClient taken
 * from the factory is disposed in the finally block on every path.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.StrictSecurityMode;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.StrictSecurityMode.Dto;

namespace DeviceManagerServer.DeviceCommunication.Service.StrictSecurityMode;

public class StrictSecurityModeClient(IHttpClientFactory httpClientFactory) : IStrictSecurityModeClient
{
    private const string UriPath = "/axis-cgi/firmwaremanagement.cgi";
    private const string StrictSecurityApiVersion = "1.10";
    private const string StrictSecurityModeMethod = "getConfigurations";
    private const string StrictSecurityModeEnabledValue = "yes";

    public async Task<StrictSecurityModeStatus> GetStrictSecurityModeStatusAsync(
        ConnectInfo connectInfo,
        CancellationToken ct)
    {
        var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);
        try
        {
            var uri = new Uri(connectInfo.Uri, UriPath);
            var requestContent = JsonContent.Create(new
            {
                apiVersion = StrictSecurityApiVersion,
                method = StrictSecurityModeMethod
            });

            HttpResponseMessage response;
            try
            {
                // Only HttpRequestException is wrapped here, so cancellation through ct reaches
                // the caller unchanged.
                response = await httpClient.PostAsync(uri, requestContent, ct);
            }
            catch (HttpRequestException)
            {
                throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
            }

            if (!response.IsSuccessStatusCode)
            {
                throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
            }

            var responseBody = await response.Content.ReadAsStringAsync(ct);

            try
            {
                var responseDto = JsonSerializer.Deserialize<GetConfigurationsResponseDto>(responseBody);

                // The null-conditional checks also cover a body of literal JSON null, which
                // deserializes to a null DTO and is treated like a missing data member.
                if (responseDto?.Error != null || responseDto?.Data == null)
                {
                    throw new DeviceCommunicationException(
                        new DeviceCommunicationErrorCode(HttpStatusCode.NotImplemented));
                }

                // If StrictSecurityMode is not in the response, return null (feature not available)
                if (string.IsNullOrEmpty(responseDto.Data.StrictSecurityMode))
                {
                    return null;
                }

                // The comparison ignores case, so "YES" or "Yes" means enabled. Any other
                // non-empty value, such as "no", gives a disabled status.
                var isEnabled = string.Equals(
                    responseDto.Data.StrictSecurityMode,
                    StrictSecurityModeEnabledValue,
                    StringComparison.OrdinalIgnoreCase);

                return new StrictSecurityModeStatus(isEnabled);
            }
            catch (NotSupportedException)
            {
                // Serializer NotSupportedException and JsonException both map to NotImplemented.
                // The DeviceCommunicationException thrown inside this try is not caught by these
                // handlers and passes straight through.
                throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.NotImplemented));
            }
            catch (JsonException)
            {
                // Invalid JSON response
                throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.NotImplemented));
            }
        }
        finally
        {
            httpClient?.Dispose();
        }
    }
}
