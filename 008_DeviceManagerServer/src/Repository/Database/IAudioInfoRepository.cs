/*
 * Declares async list, find, add, update and delete operations for DeviceAudioInfo records
 * addressed by an int id.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IAudioInfoRepository
{
    public Task<IEnumerable<DeviceAudioInfo>> GetAsync();
    public Task<DeviceAudioInfo> FindAsync(int id);
    public Task<DeviceAudioInfo> AddAsync(DeviceAudioInfo item);
    public Task<bool> UpdateAsync(int id, DeviceAudioInfo item);
    public Task<bool> DeleteAsync(int id);
}
