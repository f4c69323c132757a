/*
 * Declares storage operations for Device records: filtered listing by MAC address, address, port
 * and model names, lookup by one or many ids, add, two update variants and single or batch delete.
 * It also exposes connection info per DeviceId and a synchronous credential lookup per Host.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Models.Entities;
using System.Net;

namespace DeviceManagerServer.Repository.Database;

public interface IDeviceRepository
{
    Task<IEnumerable<Device>> GetAsync(string? macAddress, string? address, int? port, ICollection<string> deviceModels);

    Task<Device?> FindAsync(int id);

    Task<ConnectInfo?> GetConnectInfoAsync(DeviceId id);

    NetworkCredential? GetCredential(Host host);

    Task<ICollection<Device>> FindRangeAsync(IEnumerable<int> deviceIds);

    Task<Device?> AddAsync(Device item);

    Task<bool> UpdateAsync(int id, Device item);

    Task<bool> UpdateUnencryptedAsync(int id, Device item);

    Task<bool> DeleteAsync(int id);

    Task<bool> DeleteRangeAsync(IEnumerable<int> deviceIds);
}
