/*
 * Declares the device calls used while adding a device: reading device and network properties,
 * checking whether initial setup is required, and creating the first user.
 */
using System.Net;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.Service.Devices.Add;

public interface IAddDeviceHandler
{
    Task<DeviceProperties> GetDevicePropertiesAsync(ConnectInfo connectInfo, CancellationToken ct);
    Task<NetworkProperties> GetNetworkPropertiesAsync(ConnectInfo connectInfo, CancellationToken ct);
    Task<bool> IsSetupRequiredAsync(ConnectInfo connectInfo, CancellationToken ct);
    Task SetupInitialDeviceUserAsync(ConnectInfo connectInfo, NetworkCredential credential, CancellationToken ct);
}
