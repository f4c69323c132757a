/*
 * Declares asynchronous storage for LogObject entries: listing all or those within a date range,
 * lookup by id, single and batch add, and deleting one entry or all entries older than a cutoff.
 */
using DeviceManagerServer.Models.Entities;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DeviceManagerServer.Repository.Test")]

namespace DeviceManagerServer.Repository.Database;

public interface ILogRepository
{
    Task<ICollection<LogObject>> GetLogsAsync();

    Task<ICollection<LogObject>> GetLogsWithinDatesAsync(DateTime startDate, DateTime endDate);

    Task<LogObject?> GetLogAsync(int id);
    Task<LogObject> AddLogAsync(LogObject log);

    Task AddRangeOfLogsAsync(ICollection<LogObject> logs);
    Task<int> DeleteLogsOlderThanAsync(DateTime cutoffDate);

    Task<bool> DeleteLogAsync(LogObject log);
}
