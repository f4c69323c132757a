/*
 * Declares log database cleanup that takes a default number of days to keep.
 */
namespace DeviceManagerServer.Service.Logs;

public interface IScopedLogCleanupJob
{
    Task CleanupLogDatabaseAsync(int defaultDaysToKeep);
}
