/*
 * Declares starting device discovery with search filters, reporting through IJobProgress and
 * cancellable.
 */
using DeviceManagerServer.Domain.DeviceDiscover;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.Devices.Discovery;

public interface IDeviceDiscoverService
{
     ValueTask StartDiscoverAsync(SearchFilters searchFilters, IJobProgress progress, CancellationToken ct);
}
