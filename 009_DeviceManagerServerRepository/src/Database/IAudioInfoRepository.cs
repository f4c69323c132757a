/*
 * Declares asynchronous read, add, update and delete operations for DeviceAudioInfo records
 * identified by an integer id.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IAudioInfoRepository
{
    Task<IEnumerable<DeviceAudioInfo>> GetAsync();

    Task<DeviceAudioInfo?> FindAsync(int id);

    Task<DeviceAudioInfo?> AddAsync(DeviceAudioInfo item);

    Task<bool> UpdateAsync(int id, DeviceAudioInfo item);

    Task<bool> DeleteAsync(int id);
}
