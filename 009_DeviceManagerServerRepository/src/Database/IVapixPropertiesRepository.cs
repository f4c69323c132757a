/*
 * Declares asynchronous listing, lookup, add, update and delete of VapixProperty records, with
 * lookup and delete by integer id.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IVapixPropertiesRepository
{
    Task<IEnumerable<VapixProperty>> GetAsync();

    Task<VapixProperty?> FindAsync(int id);

    Task<VapixProperty?> AddAsync(VapixProperty item);

    Task<bool> UpdateAsync(VapixProperty item);

    Task<bool> DeleteAsync(int id);
}
