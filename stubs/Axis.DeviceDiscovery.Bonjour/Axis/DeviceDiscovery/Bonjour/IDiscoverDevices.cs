// Stand-in for the maker's Axis.DeviceDiscovery.Bonjour library: IDiscoverDevices, written from its callers.
namespace Axis.DeviceDiscovery.Bonjour;

public interface IDiscoverDevices
{
    event EventHandler<DeviceInfoEventArgs>? OnDeviceInfo;

    Task GetDevicesAsync(CancellationToken cancellationToken);
}
