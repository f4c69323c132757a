/*
 * Declares storage for KeyValue records addressed by string key; find, add and delete have
 * asynchronous and synchronous forms, update only asynchronous.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IKeyValueRepository
{
    Task<IEnumerable<KeyValue>?> GetAsync();

    Task<KeyValue?> FindAsync(string key);

    KeyValue? Find(string key);

    Task<KeyValue?> AddAsync(KeyValue item);

    KeyValue? Add(KeyValue item);

    Task<bool> UpdateAsync(KeyValue item);

    Task<bool> DeleteAsync(string key);

    bool Delete(string key);
}
