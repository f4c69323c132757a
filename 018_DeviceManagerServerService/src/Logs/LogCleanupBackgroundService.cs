/*
 * Runs a hosted loop that waits twelve hours, then opens a DI scope and has the scoped cleanup job
 * delete old log entries. The cleanup job reads a "LogSetting" JSON value from the key-value
 * repository to decide how many days to keep, falling back to 30. It then deletes logs older than
 * that cutoff. Errors inside one cleanup are logged and swallowed, so the loop keeps running.
 */
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Service.Job;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace DeviceManagerServer.Service.Logs;

public class LogCleanupBackgroundService : BackgroundService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<LogCleanupBackgroundService> _logger;
    /// <summary>
    /// Retention used when no readable "LogSetting" is stored.
    /// </summary>
    private const int DefaultDaysToKeep = 30;
    private readonly TimeSpan defaultCleanupInterval;

    public LogCleanupBackgroundService(
        IServiceProvider serviceProvider,
        ILogger<LogCleanupBackgroundService> logger)
    {
        _serviceProvider = serviceProvider;
        _logger = logger;
        defaultCleanupInterval = TimeSpan.FromHours(12);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogStartBackgroundJob(nameof(LogCleanupBackgroundService));
        // Logs only the Hours component of the interval, which is 12 here.
        _logger.LogJobInterval(defaultCleanupInterval.Hours);
        await DoWorkAsync(stoppingToken);
    }

    private async Task DoWorkAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // The wait comes first, so the first cleanup runs one interval after startup, not at
            // startup.
            await Task.Delay(defaultCleanupInterval, stoppingToken);

            if (stoppingToken.IsCancellationRequested)
                break;

            // A new scope per run is needed because the cleanup job is registered as scoped, while
            // this hosted service lives for the whole app; disposing it at the end of each
            // iteration releases the scoped repositories.
            using var scope = _serviceProvider.CreateScope();
            var logCleanupJob = scope.ServiceProvider.GetRequiredService<IScopedLogCleanupJob>();
            await logCleanupJob.CleanupLogDatabaseAsync(DefaultDaysToKeep);
        }
    }
}

public class ScopedLogCleanupJob : IScopedLogCleanupJob
{
    private readonly IKeyValueRepository _keyValueRepository;
    private readonly ILogRepository _logRepository;
    private readonly ILogger<ScopedLogCleanupJob> _logger;

    public ScopedLogCleanupJob(
        IKeyValueRepository keyValueRepository,
        ILogRepository logRepository,
        ILogger<ScopedLogCleanupJob> logger)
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
            var logSetting = await _keyValueRepository.FindAsync("LogSetting");
            var daysToKeepLogs = defaultDaysToKeep;
            if (logSetting is not null)
            {
                // Malformed JSON throws and ends in the catch below; a JSON null literal yields
                // null and falls back to the default.
                var obj = JsonSerializer.Deserialize<LogSetting>(logSetting.Value);

                if (obj is not null)
                {
                    daysToKeepLogs = obj.DaysToKeepLogs;
                    _logger.LogFoundSetting("LogSetting", daysToKeepLogs);
                }
                else
                {
                    _logger.LogUnreadableSetting("LogSetting");
                    _logger.LogDefaultSetting(defaultDaysToKeep, "days");
                }
            }
            else
            {
                _logger.LogUnsetSetting("LogSetting");
                _logger.LogDefaultSetting(defaultDaysToKeep, "days");
            }
            // With 30 days kept, a run at noon UTC deletes every log older than noon UTC thirty
            // days earlier.
            var cutoffDate = DateTime.UtcNow.AddDays(-daysToKeepLogs);
            var deleted = await _logRepository.DeleteLogsOlderThanAsync(cutoffDate);
            _logger.LogSuccessfulDelete(deleted, cutoffDate);
        }
        catch (Exception e)
        {
            // Catching everything keeps one failed cleanup from stopping the background loop.
            _logger.LogSomethingWentWrong(e, nameof(CleanupLogDatabaseAsync));
        }
    }

    private sealed class LogSetting
    {
        public int DaysToKeepLogs { get; set; }
    }
}
