/*
 * Declares async FirmwareInfo storage keyed by int. AddAsync is overloaded to add either one item
 * or a sequence, and it returns what was added.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IFirmwareInfoRepository
{
    public Task<IEnumerable<FirmwareInfo>> GetAsync();
    public Task<FirmwareInfo> FindAsync(int id);
    public Task<FirmwareInfo> AddAsync(FirmwareInfo item);
    public Task<IEnumerable<FirmwareInfo>> AddAsync(IEnumerable<FirmwareInfo> items);
    public Task<bool> UpdateAsync(int id, FirmwareInfo item);
    public Task<bool> DeleteAsync(int id);
}
