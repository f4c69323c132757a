/*
 * Declares asynchronous storage operations for Alarm records keyed by Guid, including adding a
 * collection at once and deleting a list of ids.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IAlarmRepository
{
    Task<IEnumerable<Alarm>> GetAsync();

    Task<Alarm?> FindAsync(Guid id);

    Task<Alarm?> AddAsync(Alarm item);

    Task<bool> AddRangeAsync(ICollection<Alarm> item);

    Task<bool> UpdateAsync(Guid id, Alarm item);

    Task<bool> DeleteAsync(Guid id);
    Task<bool> DeleteRangeAsync(IEnumerable<Guid> alarmIds);
}
