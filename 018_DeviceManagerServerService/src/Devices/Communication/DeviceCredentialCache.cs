/*
 * Supplies the stored credential for a device, looked up by the request URI's host, and caches the
 * repository result per host in the dedicated credential cache. An entry expires after one idle
 * minute or ten minutes in total, whichever comes first.
 */
using Microsoft.Extensions.Caching.Memory;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Repository.Database;
using System.Net;

namespace DeviceManagerServer.Service.Devices.Communication;

public class DeviceCredentialCache(
    IDeviceCredentialMemoryCache memoryCache,
    IDeviceRepository deviceRepository) : IDeviceCredentialCache
{
    public NetworkCredential? GetCredential(Uri uri, string authType)
    {
        var credential = memoryCache.GetOrCreate(uri.Host, entry =>
        {
            var credential = deviceRepository.GetCredential(new Host(uri.Host));
            entry.SlidingExpiration = TimeSpan.FromMinutes(1);
            entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(10);
            return credential;
        });
        return credential;
    }
}
