/*
 * Contract for a log cleanup run that is given a default retention in days.
 */
namespace DeviceManagerServer.Services.Logs;

public interface IScopedLogCleanupJob
{
    Task CleanupLogDatabaseAsync(int defaultDaysToKeep);
}
