/*
 * Stores LogObject entries together with their LogKeyValues children through one injected
 * AdmDbContext. Reads eager-load the children, and both list queries sort by descending LogId,
 * with one of them filtered to a timestamp range. Inserts go through the change tracker, removal
 * by age runs as a direct DELETE, and removing a single log reports a failed save as false.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class LogRepository(AdmDbContext dbContext) : ILogRepository
{
    public async Task<ICollection<LogObject>> GetLogsAsync()
    {
        return await dbContext
            .LogObjects.Include(logs => logs.LogKeyValues)
            .OrderByDescending(log => log.LogId)
            .ToListAsync();
    }

    public async Task<ICollection<LogObject>> GetLogsWithinDatesAsync(DateTime startDate, DateTime endDate)
    {
        return await dbContext
            .LogObjects.Include(logs => logs.LogKeyValues)
            .Where(log => log.TimeStamp >= startDate && log.TimeStamp <= endDate)
            .OrderByDescending(log => log.LogId)
            .ToListAsync();
    }

    public async Task<LogObject?> GetLogAsync(int id)
    {
        return await dbContext.LogObjects.Include(logs => logs.LogKeyValues).FirstOrDefaultAsync(log => log.LogId == id);
    }

    public async Task<LogObject> AddLogAsync(LogObject log)
    {
        dbContext.LogObjects.Add(log);
        await dbContext.SaveChangesAsync();
        return log;
    }

    public async Task AddRangeOfLogsAsync(ICollection<LogObject> logs)
    {
        // All logs are inserted by one SaveChangesAsync, which EF Core wraps in a transaction by
        // default, so a failure leaves none of them stored.
        dbContext.LogObjects.AddRange(logs);
        await dbContext.SaveChangesAsync();
    }

    public async Task<int> DeleteLogsOlderThanAsync(DateTime cutoffDate)
    {
        // The comparison is strict, so logs stamped exactly at cutoffDate are kept; the DELETE
        // runs immediately and does not load any rows.
        int deleted = await dbContext.LogObjects.Where(log => log.TimeStamp < cutoffDate).ExecuteDeleteAsync();
        // ExecuteDeleteAsync has already run the DELETE; this save only writes other changes
        // pending in the context.
        await dbContext.SaveChangesAsync();
        return deleted;
    }

    public async Task<bool> DeleteLogAsync(LogObject log)
    {
        // Remove marks the passed log as Deleted, attaching it first if this context does not
        // track it.
        dbContext.LogObjects.Remove(log);
        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            return false;
        }

        return true;
    }
}
