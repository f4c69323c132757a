/*
 * Hosted loop that every 12 hours opens a fresh dependency-injection scope, resolves
 * IScopedLogCleanupJob from it and asks it to purge logs, passing 30 days as the fallback
 * retention.
 */
using DeviceManagerServer.Configuration.Logging;
using Microsoft.Extensions.Hosting;

namespace DeviceManagerServer.Services.Logs;
public class LogCleanupBackgroundService : BackgroundService
{
    private const int DefaultDaysToKeep = 30;
    private readonly TimeSpan defaultCleanupInterval;
    private readonly ILogger<LogCleanupBackgroundService> _logger;
    private readonly IServiceProvider _serviceProvider;

    public LogCleanupBackgroundService(IServiceProvider serviceProvider, ILogger<LogCleanupBackgroundService> logger)
    {
        _serviceProvider = serviceProvider;
        _logger = logger;
        defaultCleanupInterval = TimeSpan.FromHours(12);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogStartBackgroundJob(nameof(LogCleanupBackgroundService));
        // Hours is the hour component of the TimeSpan, which here equals the total of 12.
        _logger.LogJobInterval(defaultCleanupInterval.Hours);
        await DoWorkAsync(stoppingToken);
    }

    private async Task DoWorkAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // The wait comes first, so the first cleanup runs one interval after start;
            // cancellation during the delay ends it with an exception rather than reaching the
            // check below.
            await Task.Delay(defaultCleanupInterval, stoppingToken);
            if (stoppingToken.IsCancellationRequested)
            {
                return;
            }


            // The scope is disposed at the end of each iteration, releasing the scoped services
            // the job used.
            using var scope = _serviceProvider.CreateScope();
            var jobScope = scope.ServiceProvider.GetRequiredService<IScopedLogCleanupJob>();
            await jobScope.CleanupLogDatabaseAsync(DefaultDaysToKeep);
        }
    }
}
