/*
 * Declares creation of an add-device handler, chosen asynchronously for a given connection.
 */
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.Service.Devices.Add;

public interface IAddDeviceHandlerFactory
{
    Task<IAddDeviceHandler> CreateAddDeviceHandlerAsync(ConnectInfo connectInfo, CancellationToken ct);
}
