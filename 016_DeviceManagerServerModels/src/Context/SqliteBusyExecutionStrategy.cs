/*
 * Retries a database operation up to three times, with retry delays capped at one second, when
 * SQLite reports the database busy or locked; any other exception is not retried.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Storage;

namespace DeviceManagerServer.Models.Context;

public class SqliteBusyExecutionStrategy : ExecutionStrategy
{
    private static readonly TimeSpan RetryDelayLimit = TimeSpan.FromSeconds(1);
    private const int RetryCount = 3;

    // SQLITE_BUSY  = 5  busy
    // SQLITE_LOCKED = 6  locked
    private const int SqliteBusy = 5;
    private const int SqliteLocked = 6;

    /// <summary>
    /// Passes the retry count and delay cap to the base strategy, which runs the retry loop.
    /// </summary>
    public SqliteBusyExecutionStrategy(ExecutionStrategyDependencies dependencies)
        : base(dependencies, RetryCount, RetryDelayLimit)
    { }

    protected override bool ShouldRetryOn(Exception exception)
    {
        return exception is SqliteException
        {
            SqliteErrorCode: SqliteBusy or SqliteLocked
        };
    }
}
