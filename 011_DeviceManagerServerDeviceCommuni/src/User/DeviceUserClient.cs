/*
 * Creates the first user on a device by posting a form to the password-group CGI. The credentials
 * go into the root group with the admin, operator, viewer and ptz subgroups. Failure is detected
 * in two ways: an HTTP error status, which is mapped to an error code, and a success response
 * whose body starts with "error", which maps to BadRequest.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.DeviceCommunication.Infrastructure;

namespace DeviceManagerServer.DeviceCommunication.Service.User;

public class DeviceUserClient : IDeviceUserClient
{
    private readonly IHttpClientFactory _httpClientFactory;

    private const string UriPath = "/axis-cgi/pwdgrp.cgi";

    public DeviceUserClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task SetupInitialDeviceUserAsync(
        ConnectInfo connectInfo,
        NetworkCredential credential,
        CancellationToken ct)
    {
        var httpClient = _httpClientFactory.CreateClient(HttpClientIds.Device);
        var uriBuilder = new UriBuilder(connectInfo.Uri)
        {
            Path = UriPath
        };

        // Parsing an empty string gives an empty collection. Its ToString produces URL-encoded
        // name=value pairs joined by '&', so the user name and password are encoded in the form
        // body.
        var query = HttpUtility.ParseQueryString(string.Empty);
        query.Add("action", "add");
        query.Add("user", credential.UserName);
        query.Add("pwd", credential.Password);
        query.Add("grp", "root");
        query.Add("sgrp", "admin:operator:viewer:ptz");
        var content = new StringContent(query.ToString() ?? "", Encoding.UTF8, "application/x-www-form-urlencoded");

        var response = await httpClient.PostAsync(uriBuilder.Uri, content, ct);

        if (!response.IsSuccessStatusCode)
        {
            throw new DeviceCommunicationException(GetDeviceCommunicationErrorCode(response.StatusCode));
        }

        var responseContent = await response.Content.ReadAsStringAsync(ct);
        // A success status alone is not accepted. A body beginning with "error", in any case, is
        // also treated as a failure.
        if (responseContent.StartsWith("error", StringComparison.InvariantCultureIgnoreCase))
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
        }
    }

    /// <summary>
    /// Falls back to BadRequest when DeviceCommunicationErrorCode throws
    /// ArgumentOutOfRangeException for a status, so any HTTP status still yields an error code.
    /// </summary>
    private static DeviceCommunicationErrorCode GetDeviceCommunicationErrorCode(HttpStatusCode httpStatusCode)
    {
        try
        {
            return new DeviceCommunicationErrorCode(httpStatusCode);
        }
        catch (ArgumentOutOfRangeException)
        {
            return new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest);
        }
    }
}
