/*
 * Declares Firebird command helpers that take SQL as FormattableString, which keeps each
 * statement's format text separate from its interpolated arguments. Each helper accepts several
 * statements through params. Overloads either work from a connection string or run inside a given
 * FbTransaction. ExecuteReaderAsync and TransactionAsync hand the reader or transaction to a
 * caller's scope callback that produces the result.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private
{
    internal interface IDatabaseService
    {
        Task ExecuteNonQueryAsync(string connectionString, params FormattableString[] formattables);
        Task ExecuteNonQueryAsync(FbTransaction transaction, params FormattableString[] formattables);
        Task<T> ExecuteScalarAsync<T>(string connectionString, params FormattableString[] formattables);
        Task<T> ExecuteScalarAsync<T>(FbTransaction transaction, params FormattableString[] formattables);
        Task<T> ExecuteReaderAsync<T>(string connectionString, Func<FbDataReader, Task<T>> scope, params FormattableString[] formattables);
        Task TransactionAsync(string connectionString, Func<FbTransaction, Task> scope);
        Task<T> TransactionAsync<T>(string connectionString, Func<FbTransaction, Task<T>> scope);
    }
}
