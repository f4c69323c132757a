/*
 * Declares async storage for Alarm entities keyed by Guid: list, find, add one or many, update,
 * delete.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IAlarmRepository
{
    public Task<IEnumerable<Alarm>> GetAsync();
    public Task<Alarm> FindAsync(Guid id);
    public Task<Alarm> AddAsync(Alarm item);
    public Task<bool> AddRangeAsync(ICollection<Alarm> item);
    public Task<bool> UpdateAsync(Guid id, Alarm item);
    public Task<bool> DeleteAsync(Guid id);
}
