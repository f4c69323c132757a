/*
 * Reads and writes alarm rows through one injected database context, and every query loads each
 * alarm's DeviceAlarm with it. Adds and updates go through the change tracker and are saved at
 * once. Deletes run as direct set-based statements on the database.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class AlarmRepository(AdmDbContext dbContext) : IAlarmRepository
{
    /// <inheritdoc />
    public async Task<IEnumerable<Alarm>> GetAsync()
    {
        // Include makes a single query fill DeviceAlarm for every alarm, so callers do not need a
        // second query for it.
        return await dbContext.Alarms
            .Include(n => n.DeviceAlarm)
            .ToListAsync();
    }

    /// <inheritdoc />
    public async Task<Alarm?> FindAsync(Guid id)
    {
        return await dbContext.Alarms
            .Include(n => n.DeviceAlarm)
            .FirstOrDefaultAsync(a => a.AlarmId == id);
    }

    /// <inheritdoc />
    public async Task<Alarm> AddAsync(Alarm item)
    {
        var addedItem = await dbContext.Alarms.AddAsync(item);
        await dbContext.SaveChangesAsync();
        return addedItem.Entity;
    }

    /// <inheritdoc />
    public async Task<bool> AddRangeAsync(ICollection<Alarm> item)
    {
        // An empty collection writes no rows, so the method returns false.
        await dbContext.Alarms.AddRangeAsync(item);
        return await dbContext.SaveChangesAsync() > 0;
    }

    /// <inheritdoc />
    public async Task<bool> UpdateAsync(Guid id, Alarm item)
    {
        // Marking the whole entity Modified writes every column; the id argument is only used to
        // tell a missing row apart after a concurrency failure.
        dbContext.Entry(item).State = EntityState.Modified;

        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException) when (!Exists(id))
        {
            return false;
        }

        return true;
    }

    /// <inheritdoc />
    public async Task<bool> DeleteAsync(Guid id)
    {
        // ExecuteDeleteAsync sends a DELETE straight to the database and returns the affected row
        // count, without loading or tracking entities.
        return await dbContext.Alarms.Where(alarm => alarm.AlarmId == id).ExecuteDeleteAsync() > 0;
    }

    public async Task<bool> DeleteRangeAsync(IEnumerable<Guid> alarmIds)
    {
        // Contains over the id list becomes an IN filter; an empty list deletes nothing and
        // returns false.
        return await dbContext.Alarms.Where(alarm => alarmIds.Contains(alarm.AlarmId)).ExecuteDeleteAsync() > 0;
    }

    private bool Exists(Guid id)
    {
        return dbContext.Alarms.Any(e => e.AlarmId == id);
    }
}
