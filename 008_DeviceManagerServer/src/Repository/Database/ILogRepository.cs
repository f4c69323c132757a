/*
 * Declares async LogObject storage. It can list all entries or those within a date range, fetch
 * one by id (which may be null), add one or many, delete one, and bulk-delete entries older than a
 * cutoff, which returns an int.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface ILogRepository
{
    public Task<ICollection<LogObject>> GetLogsAsync();
    public Task<ICollection<LogObject>> GetLogsWithinDatesAsync(DateTime startDate, DateTime endDate);
    public Task<LogObject?> GetLogAsync(int id);
    public Task<LogObject> AddLogAsync(LogObject log);
    public Task AddRangeOfLogsAsync(ICollection<LogObject> logs);
    public Task<int> DeleteLogsOlderThanAsync(DateTime cutoffDate);
    public Task<bool> DeleteLogAsync(LogObject log);
}
