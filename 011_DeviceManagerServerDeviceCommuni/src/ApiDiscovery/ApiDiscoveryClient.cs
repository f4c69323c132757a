/*
 * Queries a device's API discovery endpoint with a JSON getApiList request and converts the reply
 * into DeviceApiEndpointInfo records. It separately checks the HTTP API version through the
 * parameter client. HTTP failures, unparsable JSON and a reply without data.apiList all end in
 * DeviceCommunicationException, the last two with NotImplemented.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery.Dto;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.Domain.Device;
using Microsoft.Extensions.DependencyInjection;

namespace DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery;

/// <summary>
/// Client for querying the device API list to retrieve available API endpoint versions.
/// </summary>
public class ApiDiscoveryClient(IHttpClientFactory httpClientFactory, IParamCgiClient paramCgiRepository)
    : IApiDiscoveryClient

{
    private readonly IHttpClientFactory _httpClientFactory = httpClientFactory;
    private readonly IParamCgiClient _paramCgiRepository = paramCgiRepository;

    private const string UriPath = "/axis-cgi/apidiscovery.cgi";

    /// <inheritdoc/>
    public async Task<IEnumerable<DeviceApiEndpointInfo>> GetApiEndpointVersionsAsync(
        ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = _httpClientFactory.CreateClient(HttpClientIds.Device);

        // The leading slash in UriPath replaces any path on ConnectInfo.Uri.
        var apiListUrl = new Uri(connectInfo.Uri, UriPath);

        // A null media type lets JsonContent use its default JSON media type.
        var requestBody = JsonContent.Create(
            new ApiListRequestDto { ApiVersion = "1.0", Method = "getApiList" },
            mediaType: null,
            options: null);

        var response = await httpClient.PostAsync(apiListUrl, requestBody, ct);

        if (!response.IsSuccessStatusCode)
        {
            // As in the ACAP list call, a status the error code type rejects is reported as
            // BadRequest.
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

        ApiListResponseDto? result;

        try
        {
            // A literal JSON null body deserializes to null, which the check below treats like a
            // missing list.
            result = JsonSerializer.Deserialize<ApiListResponseDto>(content);
        }
        catch (JsonException)
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.NotImplemented));
        }

        if (result?.Data?.ApiList == null)
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.NotImplemented));
        }

        // Select is lazy, so entries are mapped only when the caller enumerates them, one record
        // per apiList item in order.
        return result.Data.ApiList.Select(x =>
            new DeviceApiEndpointInfo(
                x.Id,
                x.Version,
                x.Name,
                x.DocLink)
        );
    }

    /// <inheritdoc/>
    public async Task EnsureHttpApiVersionIsSupportedAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        // Check device HTTP API version.

        DeviceParameterGroupLabel group = new DeviceParameterGroupLabel(ParamLabel.HttpVersion);

        var releaseVersionParams = await _paramCgiRepository.GetParametersAsync(connectInfo, group, ct);

        // Only the parameter whose key equals ParamLabel.HttpVersion is used, even if the group
        // returns others.
        var version = releaseVersionParams.FirstOrDefault(p => p.Key == ParamLabel.HttpVersion);

        // The value must parse as a whole integer of at least 3. "3" passes, "2" fails, and "3.1"
        // fails because int.TryParse rejects the decimal point; every failure throws
        // NotImplemented.
        if (!(version != null && int.TryParse(version.Value, out var majorVersion) && majorVersion >= 3))
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.NotImplemented));
        }
    }
    
}
