/*
 * Chooses the restart client by firmware version. A version at or above 7.40.0, as ordered by
 * FirmwareVersion's comparison, gets the firmware management client, while a null or lower version
 * gets the admin CGI client.
 */
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Restart;

public class RestartClientFactory : IRestartClientFactory
{
    private readonly IHttpClientFactory _httpClientFactory;

    public RestartClientFactory(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public IRestartClient Create(FirmwareVersion firmwareVersion)
    {
        return firmwareVersion != null && firmwareVersion >= new FirmwareVersion("7.40.0")
            ? new FirmwareManagementCgiRestartClient(_httpClientFactory)
            : new AdminCgiRestartClient(_httpClientFactory);
    }
}
