/*
 * Declares async DeviceWarranty storage keyed by int, where FindAsync may return null.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IDeviceWarrantyRepository
{
    Task<ICollection<DeviceWarranty>> GetAsync();
    Task<DeviceWarranty?> FindAsync(int id);
    Task<DeviceWarranty> AddAsync(DeviceWarranty item);
    Task<bool> UpdateAsync(int id, DeviceWarranty item);
    Task<bool> DeleteAsync(int id);
}
