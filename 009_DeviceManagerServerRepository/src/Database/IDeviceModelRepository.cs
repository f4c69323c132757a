/*
 * Declares listing DeviceModel records and a batch update taking and returning a list.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IDeviceModelRepository
{
    Task<IEnumerable<DeviceModel>> GetAsync();

    Task<List<DeviceModel>> UpdateAsync(List<DeviceModel> deviceModels);
}
