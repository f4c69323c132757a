/*
 * Reads and writes device parameters through the param.cgi endpoint. Reads send a GET that lists
 * one or more groups and parse the text reply with ToDeviceParameters. Writes post key/value pairs
 * as a form-encoded update under the admin user group. Both create a device HttpClient per call.
 * Both turn a non-success status into a DeviceCommunicationException with that status, or
 * BadRequest when the error code rejects it.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using Microsoft.Extensions.Http;
using System.Net;

namespace DeviceManagerServer.DeviceCommunication.Service.Param;

public class ParamCgiClient(IHttpClientFactory httpClientFactory) : IParamCgiClient
{
    private const string UriPath = "/axis-cgi/param.cgi";

    public async Task<IEnumerable<DeviceParameter>> GetParametersAsync(ConnectInfo connectInfo,
        DeviceParameterGroupLabel group, CancellationToken ct)
    {
        // Wraps the single label in a one-element collection, so both overloads share the same
        // request building and error handling.
        return await GetParametersAsync(connectInfo, [group], ct);
    }
    
    public async Task<IEnumerable<DeviceParameter>> GetParametersAsync(ConnectInfo connectInfo,
        IEnumerable<DeviceParameterGroupLabel> groups, CancellationToken ct)
    {
        // Labels are joined by their ToString text with commas and are not URL-encoded; an empty
        // sequence produces a query ending in group= with no value.
        var joinedGroups = string.Join(",", groups);
        var uri = new Uri(connectInfo.Uri, $"{UriPath}?action=list&group={joinedGroups}");
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);
        
        var response = await httpClient.GetAsync(uri, ct);
        if (!response.IsSuccessStatusCode)
        {
            DeviceCommunicationErrorCode errorCode;
            try
            {
                // DeviceCommunicationErrorCode throws ArgumentOutOfRangeException for statuses it
                // does not accept, and those fall back to BadRequest.
                errorCode = new DeviceCommunicationErrorCode(response.StatusCode);
            }
            catch (ArgumentOutOfRangeException)
            {
                errorCode = new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest);
            }

            throw new DeviceCommunicationException(errorCode);
        }

        var result = await response.Content.ReadAsStringAsync(ct);
        // An empty or whitespace-only body on a success status is reported as NotImplemented
        // rather than parsed into an empty result.
        if (string.IsNullOrWhiteSpace(result))
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.NotImplemented));
        }

        return result.ToDeviceParameters();
    }

    public async Task SetParametersAsync(ConnectInfo connectInfo, IEnumerable<DeviceParameter> parameters,
        CancellationToken ct)
    {
        var uri = new Uri(connectInfo.Uri, UriPath);
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);
        
        // Fixed fields come first, so the body always starts usergroup=admin&action=update before
        // any parameter pairs.
        var content = new List<string>
        {
            "usergroup=admin",
            "action=update",
        };
        // Key and value are encoded separately, so a value of a b&c is sent as a+b%26c and cannot
        // split the form into extra pairs.
        content.AddRange(parameters.Select(x => $"{WebUtility.UrlEncode(x.Key)}={WebUtility.UrlEncode(x.Value)}"));
        // Pairs are joined with '&' into one form body sent as UTF-8.
        var body = new StringContent(string.Join("&", content), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");

        var response = await httpClient.PostAsync(uri, body, ct);
        // Only the status is checked; any response body from the update is ignored.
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
    }
}
