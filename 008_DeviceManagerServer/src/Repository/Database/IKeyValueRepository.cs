/*
 * Declares async KeyValue storage keyed by string. Update takes only the entry, without a separate
 * key.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IKeyValueRepository
{
    public Task<IEnumerable<KeyValue>> GetAsync();
    public Task<KeyValue> FindAsync(string key);
    public Task<KeyValue> AddAsync(KeyValue item);
    public Task<bool> UpdateAsync(KeyValue item);
    public Task<bool> DeleteAsync(string key);
}
