using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface ITriggerCapabilitiesRepository
{
    /// <summary>
    /// Trigger capabilities per device, keyed by int id.
    /// </summary>
    Task<TriggerCapability?> FindAsync(int id);

    /// <summary>
    /// Add setting so not to disrupt Unique constraint
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    Task<TriggerCapability?> AddAsync(TriggerCapability item);

    /// <summary>
    /// Id selects the row; item carries the new values.
    /// </summary>
    Task<bool> UpdateAsync(int id, TriggerCapability item);

    Task<bool> DeleteAsync(int id);
}
