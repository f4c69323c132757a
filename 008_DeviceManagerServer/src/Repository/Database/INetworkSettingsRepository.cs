/*
 * Declares async DeviceNetworkSetting storage keyed by int. Add and update take a
 * NetworkSettingDto, while reads return the stored entity.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface INetworkSettingsRepository
{
    public Task<IEnumerable<DeviceNetworkSetting>> GetAsync();
    public Task<DeviceNetworkSetting> FindAsync(int id);
    public Task<DeviceNetworkSetting> AddAsync(NetworkSettingDto item);
    public Task<bool> UpdateAsync(int id, NetworkSettingDto item);
    public Task<bool> DeleteAsync(int id);
}
