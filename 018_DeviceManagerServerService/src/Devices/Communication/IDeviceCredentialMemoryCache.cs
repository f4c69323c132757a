using Microsoft.Extensions.Caching.Memory;

namespace DeviceManagerServer.Service.Devices.Communication;

/// <summary>
/// Memory cache of device credentials, keyed by device host.
/// </summary>
public interface IDeviceCredentialMemoryCache : IMemoryCache
{
}
