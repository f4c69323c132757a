/*
 * Asks a device for its unrestricted basic properties by posting a JSON request to a fixed CGI
 * path relative to the device address. It then maps the reply's property list into a
 * BasicProperties value, with the version string wrapped in a FirmwareVersion. A transport failure
 * is logged and turned into an ArgumentException on connectInfo. A non-success status, or a body
 * that fails JSON parsing, gives null instead of an exception.
 */
using System.Net.Http.Json;
using System.Text.Json;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Properties.Dto;
using DeviceManagerServer.Domain.Device;
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.DeviceCommunication.Service.Properties;

public class BasicPropertyClient : IBasicPropertyClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private static readonly Uri GetPropertiesUri = new Uri("/axis-cgi/basicdeviceinfo.cgi", UriKind.Relative);
    private readonly ILogger<BasicPropertyClient> _logger;

    public BasicPropertyClient(IHttpClientFactory httpClientFactory, ILogger<BasicPropertyClient> logger)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    public async Task<BasicProperties?> GetBasicAnonymousPropertiesAsync(ConnectInfo connectInfo,
        CancellationToken ct)
    {
        var client = _httpClientFactory.CreateClient(HttpClientIds.Device);
        var requestBody = new GetPropertiesRequestDto("1.0", "adm", "getAllUnrestrictedProperties");

        HttpResponseMessage response;
        try
        {
            var content = JsonContent.Create(requestBody);
            // The body is serialized into memory before sending, so the request goes out with a
            // known Content-Length rather than a streamed body. Cancellation here or during the
            // post is not caught and propagates to the caller.
            await content.LoadIntoBufferAsync(ct);
            response = await client.PostAsync(new Uri(connectInfo.Uri, GetPropertiesUri), content, ct);
        }
        catch (HttpRequestException)
        {
           _logger.LogNoDeviceAtAddress(connectInfo);

            throw new ArgumentException("No device found at the specified address.", nameof(connectInfo));
        }

        if (!response.IsSuccessStatusCode)
        {
            // Only transport errors throw; a device that answers with an error status gives null
            // to the caller.
            return null;
        }

        var responseContent = await response.Content.ReadAsStringAsync(ct);
        try
        {
            var responseObject = JsonSerializer.Deserialize<GetPropertiesResponseDto>(responseContent);

            var vapixProperties = new BasicProperties(
                responseObject!.Data.PropertyList.SerialNumber,
                new FirmwareVersion(responseObject.Data.PropertyList.Version),
                responseObject.Data.PropertyList.ProdShortName,
                responseObject.Data.PropertyList.Brand,
                responseObject.Data.PropertyList.ProdType,
                responseObject.Data.PropertyList.HardwareId);

            return vapixProperties;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
