/*
 * Declares asynchronous storage operations for DeviceNetworkSetting records, looked up and deleted
 * by integer id and updated from the record itself.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface INetworkSettingsRepository
{
    Task<IEnumerable<DeviceNetworkSetting>> GetAsync();

    Task<DeviceNetworkSetting?> FindAsync(int id);

    Task<DeviceNetworkSetting?> AddAsync(DeviceNetworkSetting item);

    Task<bool> UpdateAsync(DeviceNetworkSetting item);

    Task<bool> DeleteAsync(int id);
}
