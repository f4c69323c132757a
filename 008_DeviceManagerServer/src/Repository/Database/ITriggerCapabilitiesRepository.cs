/*
 * Declares async TriggerCapability storage keyed by int, where FindAsync may return null. No list
 * operation is declared.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface ITriggerCapabilitiesRepository
{
    public Task<TriggerCapability?> FindAsync(int id);
    public Task<TriggerCapability> AddAsync(TriggerCapability item);
    public Task<bool> UpdateAsync(int id, TriggerCapability item);
    public Task<bool> DeleteAsync(int id);
}
