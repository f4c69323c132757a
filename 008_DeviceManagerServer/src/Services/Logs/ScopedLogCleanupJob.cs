/*
 * Deletes log entries older than a retention period, read as JSON from the key-value entry named
 * LogSetting. It falls back to the caller's default when that entry is absent or deserializes to
 * null. Any exception, including malformed JSON or a failing delete, is logged and swallowed, so
 * the method never throws to its caller.
 */
using DeviceManagerServer.Configuration.Logging;
using DeviceManagerServer.Models.Entities;
using System.Text.Json;

namespace DeviceManagerServer.Services.Logs;
public class ScopedLogCleanupJob : IScopedLogCleanupJob
{
	/// <summary>
	/// Shape of the stored JSON; property names match case-sensitively under the default serializer
	/// options, so a missing or differently cased DaysToKeepLogs leaves 0.
	/// </summary>
	private sealed class LogSetting 
    {
        public int DaysToKeepLogs { get; set; }

    }
    private readonly Repository.Database.IKeyValueRepository _keyValueRepository;
    private readonly Repository.Database.ILogRepository _logRepository;
    private readonly ILogger<ScopedLogCleanupJob> _logger;


    public ScopedLogCleanupJob(Repository.Database.IKeyValueRepository keyValueRepository, Repository.Database.ILogRepository logRepository, ILogger<ScopedLogCleanupJob> logger)
    {
        _keyValueRepository = keyValueRepository;
        _logRepository = logRepository;
        _logger = logger;
    }

    public async Task CleanupLogDatabaseAsync(int defaultDaysToKeep)
    {
        try
        {
            _logger.LogStartBackgroundJob(nameof(CleanupLogDatabaseAsync));
            KeyValue? setting = await _keyValueRepository.FindAsync("LogSetting");
            int daysToKeep = defaultDaysToKeep;

            if (setting is not null)
            {
                // A stored value of the JSON literal null deserializes to null and takes the else
                // branch.
                var logSetting = JsonSerializer.Deserialize<LogSetting>(setting.Value);
                if (logSetting is not null)
                {
                    daysToKeep = logSetting.DaysToKeepLogs;
                    _logger.LogFoundSetting("LogSetting", daysToKeep.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    _logger.LogUnreadableSetting("LogSetting");
                    _logger.LogDefaultSetting(defaultDaysToKeep.ToString(System.Globalization.CultureInfo.InvariantCulture), "days");
                }
            }
            else
            {
                _logger.LogUnsetSetting("LogSetting");
                _logger.LogDefaultSetting(defaultDaysToKeep.ToString(System.Globalization.CultureInfo.InvariantCulture), "days");
            }

            // Example: with 30 days kept and a run at noon UTC, the cutoff is noon UTC 30 days
            // earlier; 0 days puts the cutoff at the current time.
            DateTime cutoffDate = DateTime.UtcNow.AddDays(-daysToKeep);
            int deletedCount = await _logRepository.DeleteLogsOlderThanAsync(cutoffDate);

            _logger.LogSuccessfulDelete(deletedCount, cutoffDate);
        }
#pragma warning disable CA1031
        catch (Exception e)
        {
            _logger.LogSomethingWentWrong(e, nameof(CleanupLogDatabaseAsync));
        }
#pragma warning restore CA1031
    }
}
