/*
 * Declares async tag storage. Queries return DeviceTagDto, either all tags, one device's tags or
 * one tag, which may be null. Writes take DeviceTag entities.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IDeviceTagRepository
{
    Task<IEnumerable<DeviceTagDto>> GetAllAsync();
    Task<IEnumerable<DeviceTagDto>> GetTagsByDeviceIdAsync(int deviceId);
    Task<DeviceTagDto?> GetAsync(int tagId);
    Task<DeviceTag> AddAsync(DeviceTag deviceTag);
    Task<bool> UpdateAsync(DeviceTag deviceTag);
    Task<bool> DeleteAsync(int tagId);
}
