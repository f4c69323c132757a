/*
 * Reads and writes LogObject rows together with their LogKeyValues. Every read eagerly includes
 * the key-value children, and list reads return newest first by LogId. Adds and single removals go
 * through SaveChanges, while age-based pruning runs as one database delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class LogRepository: ILogRepository
{
    private readonly AdmDbContext _context;

    public LogRepository (AdmDbContext dbContext)
    {
        _context = dbContext;
    }

    public async Task<ICollection<LogObject>> GetLogsAsync ()
    {
        return await _context.LogObjects
            .Include (logs => logs.LogKeyValues)
            .OrderByDescending (log => log.LogId)
            .ToListAsync ();
    }

    public async Task<ICollection<LogObject>>
        GetLogsWithinDatesAsync (DateTime startDate, DateTime endDate)
    {
        return await _context.LogObjects
            .Include (logs => logs.LogKeyValues)
            .Where (log => (log.TimeStamp >= startDate
                && log.TimeStamp <= endDate))
            .OrderByDescending (log => log.LogId)
            .ToListAsync ();
    }

    public async Task<LogObject> GetLogAsync (int id)
    {
        // Null when no log has this id.
        return await _context.LogObjects
            .Include (logs => logs.LogKeyValues)
            .FirstOrDefaultAsync (log => log.LogId == id);
    }

    public async Task<LogObject> AddLogAsync (LogObject log)
    {
        _context.LogObjects.Add (log);
        await _context.SaveChangesAsync ();
        return log;
    }

    public async Task AddRangeOfLogsAsync (ICollection<LogObject> logs)
    {
        _context.LogObjects.AddRange (logs);
        await _context.SaveChangesAsync ();
    }

    public async Task<int> DeleteLogsOlderThanAsync (DateTime cutoffDate)
    {
        // Rows strictly older than cutoffDate are removed in the database, so a log stamped
        // exactly at the cutoff survives; the returned value is the deleted row count.
        int deleted = await _context.LogObjects
            .Where (log => log.TimeStamp < cutoffDate)
            .ExecuteDeleteAsync();
        await _context.SaveChangesAsync();
        return (deleted);
    }

    public async Task<bool> DeleteLogAsync (LogObject log)
    {
        _context.LogObjects.Remove (log);
        // Any DbUpdateException from the save yields false; other exceptions propagate.
        try
        {
            await _context.SaveChangesAsync ();
        }
        catch (DbUpdateException)
        {
            return false;
        }

        return true;
    }
}
