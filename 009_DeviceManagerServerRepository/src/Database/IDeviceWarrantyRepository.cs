using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IDeviceWarrantyRepository
{
    /// <summary>
    /// One warranty record per device.
    /// </summary>
    Task<ICollection<DeviceWarranty>> GetAsync();

    Task<DeviceWarranty?> FindAsync(int id);

    /// <summary>
    /// Will update warranty history
    /// </summary>
    /// <param name="id"></param>
    /// <param name="item"></param>
    /// <returns></returns>
    Task<bool> AddOrUpdateAsync(int id, DeviceWarranty item);

    /// <summary>
    /// False when no warranty with this id exists.
    /// </summary>
    Task<bool> DeleteAsync(int id);
}
