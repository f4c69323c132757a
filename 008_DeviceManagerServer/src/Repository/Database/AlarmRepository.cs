/*
 * Wraps the Alarms set of the injected AdmDbContext, which every method of an instance shares.
 * Reads eagerly load each alarm's DeviceAlarm navigation. Adds and updates go through the change
 * tracker and are written at once by SaveChangesAsync, while the delete sends one set-based DELETE
 * that bypasses tracking.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;
/// <summary>
/// Repository for managing Alarm entities in the database.
/// Provides methods to retrieve, add, update, and delete Alarm records.
/// </summary>
public class AlarmRepository : IAlarmRepository
{
    private readonly AdmDbContext _dbContext;
    /// <summary>
    /// Constructor.
    /// </summary>
    public AlarmRepository(AdmDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<Alarm>> GetAsync()
    {
        List<Alarm> item = await _dbContext.Alarms.Include(n => n.DeviceAlarm).ToListAsync();
        return item;
    }

    /// <inheritdoc/>
    public async Task<Alarm?> FindAsync(Guid id)
    {
        Alarm? item = await _dbContext.Alarms.Include(n => n.DeviceAlarm)
                              .FirstOrDefaultAsync(a => a.AlarmId == id);

        return item;
    }

    /// <inheritdoc/>
    public async Task<Alarm?> AddAsync(Alarm item)
    {
        _dbContext.Alarms.Add(item);
        await _dbContext.SaveChangesAsync();
        return item;
    }

    /// <inheritdoc/>
    public async Task<bool> AddRangeAsync(ICollection<Alarm> item)
    {
        await _dbContext.Alarms.AddRangeAsync(item);
        int num = await _dbContext.SaveChangesAsync();
        // An empty collection saves nothing, so SaveChangesAsync returns 0 and the result is
        // false.
        return num > 0;
    }

    /// <inheritdoc/>
    public async Task<bool> UpdateAsync(Guid id, Alarm item)
    {
        // Attaches the caller's object and flags every property as modified, so all columns are
        // written; id is used only to tell a vanished row apart from other concurrency failures.
        _dbContext.Entry(item).State = EntityState.Modified;

        try
        {
            await _dbContext.SaveChangesAsync();
            return true;
        }
        catch (DbUpdateConcurrencyException) when (!Exists(id))
        {
            // A save that matches no row raises the concurrency exception; if the alarm is gone
            // the result is false, otherwise the filter fails and the exception propagates.
            return false;
        }
    }

    /// <inheritdoc/>
    public async Task<bool> DeleteAsync(Guid id)
    {
        int affectedRows = await _dbContext.Alarms
                                           .Where(alarm => alarm.AlarmId == id)
                                           .ExecuteDeleteAsync();

        return affectedRows > 0;
    }

    private bool Exists(Guid id)
    {
        return _dbContext.Alarms.Any(e => e.AlarmId == id);
    }
}
