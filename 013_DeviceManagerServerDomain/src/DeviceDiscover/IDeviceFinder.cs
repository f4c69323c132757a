/*
 * Contract for an asynchronous, cancellable device search, optionally narrowed by SearchFilters.
 */
using DeviceInterface = DeviceManagerServer.Domain.Device.IDevice;

namespace DeviceManagerServer.Domain.DeviceDiscover
{
	public interface IDeviceFinder
	{
		Task<DeviceInterface[]> Search(SearchFilters? filters, CancellationToken cancellationToken = default);
	}
}
