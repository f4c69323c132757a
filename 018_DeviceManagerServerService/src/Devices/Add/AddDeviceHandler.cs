/*
 * Base for device-adding handlers that hands two onboarding steps to injected clients: asking
 * whether the device still needs initial setup, and creating its first user with the given
 * credential. Each method only awaits the matching client call.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.DeviceCommunication.Service.Status;
using DeviceManagerServer.DeviceCommunication.Service.User;

using System.Net;

namespace DeviceManagerServer.Service.Devices.Add;

public abstract class AddDeviceHandler(
    IDeviceResponseHeaderClient deviceResponseHeaderClient,
    IDeviceUserClient deviceUserClient)
{
    public async Task<bool> IsSetupRequiredAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        return await deviceResponseHeaderClient.IsSetupRequiredAsync(connectInfo, ct);
    }

    public async Task SetupInitialDeviceUserAsync(ConnectInfo connectInfo, NetworkCredential credential, CancellationToken ct)
    {
        await deviceUserClient.SetupInitialDeviceUserAsync(connectInfo, credential, ct);
    }
}
