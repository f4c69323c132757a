// Stand-in for the maker's Axis.DeviceDiscovery.Bonjour library: DeviceInfoEventArgs, written from its callers.
namespace Axis.DeviceDiscovery.Bonjour;

public class DeviceInfoEventArgs(DeviceInfo device, bool isNew) : EventArgs
{
    public DeviceInfo Device { get; } = device;

    public bool IsNew { get; } = isNew;
}
