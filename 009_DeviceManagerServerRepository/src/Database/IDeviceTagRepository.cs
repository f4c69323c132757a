/*
 * Declares asynchronous storage operations for DeviceTag records: listing all, listing those of
 * one DeviceId, lookup, add, update and delete by tag id.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IDeviceTagRepository
{
    Task<IEnumerable<DeviceTag>> GetAllAsync();

    Task<IEnumerable<DeviceTag>?> GetTagsByDeviceIdAsync(DeviceId deviceId);

    Task<DeviceTag?> GetAsync(int tagId);

    Task<DeviceTag?> AddAsync(DeviceTag deviceTag);

    Task<DeviceTag?> UpdateAsync(DeviceTag deviceTag);

    Task<bool> DeleteAsync(int tagId);
}
