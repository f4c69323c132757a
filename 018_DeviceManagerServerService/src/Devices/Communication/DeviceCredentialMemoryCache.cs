/*
 * A separate in-memory cache instance holding device credentials keyed by host name.
 */
using Microsoft.Extensions.Caching.Memory;

namespace DeviceManagerServer.Service.Devices.Communication;

public class DeviceCredentialMemoryCache : MemoryCache, IDeviceCredentialMemoryCache
{
    public DeviceCredentialMemoryCache() : base(new MemoryCacheOptions())
    {
    }
}
