/*
 * Chooses which add-device handler to use by first reading the device's basic properties
 * anonymously. An ArgumentException from that read yields no handler. A null result selects the
 * legacy handler, and any other result selects the classic one, which also receives the property
 * and network-properties clients.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.DeviceCommunication.Service.Properties;
using DeviceManagerServer.DeviceCommunication.Service.Status;
using DeviceManagerServer.DeviceCommunication.Service.User;

namespace DeviceManagerServer.Service.Devices.Add;

public class AddDeviceHandlerFactory(
    IBasicPropertyClient basicPropertyClient,
    IParamCgiClient paramClient,
    INetworkPropertiesClient networkPropertiesClient,
    IDeviceResponseHeaderClient deviceResponseHeaderClient,
    IDeviceUserClient deviceUserClient) : IAddDeviceHandlerFactory
{
    public async Task<IAddDeviceHandler?> CreateAddDeviceHandlerAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        BasicProperties? basicProperties;
        try
        {
            basicProperties = await basicPropertyClient.GetBasicAnonymousPropertiesAsync(connectInfo, ct);
        }
        catch (ArgumentException)
        {
            // Null tells the caller that no handler could be made; other exception types still
            // propagate.
            return null;
        }
        if (basicProperties == null)
        {
            return new LegacyAddDeviceHandler(
                paramClient,
                deviceResponseHeaderClient,
                deviceUserClient);
        }
        return new ClassicAddDeviceHandler(
            basicPropertyClient,
            paramClient,
            networkPropertiesClient,
            deviceResponseHeaderClient,
            deviceUserClient);
    }
}
