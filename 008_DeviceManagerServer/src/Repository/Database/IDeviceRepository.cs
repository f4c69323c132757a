/*
 * Declares async Device storage keyed by int. The list query takes optional MAC address, address
 * and port filters, and FindRangeAsync loads several devices by id.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IDeviceRepository
{
    public Task<IEnumerable<Device>> GetAsync(string? macAddress, string? address, int? port);
    public Task<Device> FindAsync(int id);
    public Task<ICollection<Device>> FindRangeAsync(IEnumerable<int> deviceIds);
    public Task<Device> AddAsync(Device item);
    public Task<bool> UpdateAsync(int id, Device item);
    public Task<bool> DeleteAsync(int id);
}
