/*
 * Declares asynchronous storage operations for FirmwareInfo records by integer id, with AddAsync
 * overloaded for one record or a sequence of records.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IFirmwareInfoRepository
{
    Task<IEnumerable<FirmwareInfo>> GetAsync();

    Task<FirmwareInfo?> FindAsync(int id);

    Task<FirmwareInfo?> AddAsync(FirmwareInfo item);

    Task<IEnumerable<FirmwareInfo>?> AddAsync(IEnumerable<FirmwareInfo> items);

    Task<bool> UpdateAsync(int id, FirmwareInfo item);

    Task<bool> DeleteAsync(int id);
}
