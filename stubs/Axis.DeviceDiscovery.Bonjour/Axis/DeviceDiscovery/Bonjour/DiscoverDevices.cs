// Stand-in for the maker's Axis.DeviceDiscovery.Bonjour library: DiscoverDevices, written from its callers.
// The mDNS browsing is a later issue; for now discovery finds nothing and runs until it is cancelled.
namespace Axis.DeviceDiscovery.Bonjour;

public class DiscoverDevices : IDiscoverDevices
{
#pragma warning disable CS0067 // raised once the mDNS browsing is written
    public event EventHandler<DeviceInfoEventArgs>? OnDeviceInfo;
#pragma warning restore CS0067

    public async Task GetDevicesAsync(CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(Timeout.Infinite, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // discovery ends when the caller cancels
        }
    }

}
