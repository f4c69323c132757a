/*
 * Tells whether a device asks for setup by listing parameters with a GET and looking at one
 * response header. Only the first value of that header counts, and it is compared without regard
 * to case. The HTTP status is not examined, so an error reply carrying the header still reports
 * that setup is required. A missing header gives false.
 */
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Status;

public class DeviceResponseHeaderClient : IDeviceResponseHeaderClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private const string UriPath = "/axis-cgi/param.cgi";
    private const string SetupRequiredResponseHeaderKey = "Axis-Setup";
    private const string SetupRequiredResponseHeaderValue = "vapix";

    public DeviceResponseHeaderClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task<bool> IsSetupRequiredAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        var client = _httpClientFactory.CreateClient(Infrastructure.HttpClientIds.Device);

        var response = await client.GetAsync(new Uri(connectInfo.Uri, UriPath + "?action=list"), ct);
        var setupHeader = response.Headers.TryGetValues(SetupRequiredResponseHeaderKey, out var values)
            ? values.FirstOrDefault() : null;
        var isVapix = setupHeader is not null
            && setupHeader.Equals(SetupRequiredResponseHeaderValue, StringComparison.OrdinalIgnoreCase);
        return isVapix;
    }
}
