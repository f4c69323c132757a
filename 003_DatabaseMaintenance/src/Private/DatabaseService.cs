/*
 * Runs Firebird SQL, either against a connection string or inside a transaction the caller already
 * holds. Each public entry point builds one command text from its formattable strings through
 * ToStatement. The connection-string overloads open their own connection and transaction through
 * ConnectionAsync, TransactionAsync and CommandAsync, while the transaction overloads reuse the
 * caller's. Commands, transactions and connections are disposed as soon as each callback returns,
 * so results must be used inside those callbacks. Only the connection-string ExecuteNonQueryAsync
 * commits on its own.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private
{
    internal class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Opens a fresh connection and transaction for each call. Commit runs only after the
        /// command completes, so an exception from the command leaves the transaction disposed
        /// without a commit.
        /// </summary>
        public async Task ExecuteNonQueryAsync(string connectionString, params FormattableString[] formattables)
        {
            string statement = ToStatement(formattables);

            using (FbConnection connection = new FbConnection(connectionString))
            {
                await connection.OpenAsync();
                using (FbTransaction transaction = connection.BeginTransaction())
                {
                    using (FbCommand command = new FbCommand(statement, connection, transaction))
                    {
                        await ExecuteNonQueryAsync(command);
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Runs on the caller's transaction and its connection and never commits. Commit and
        /// disposal stay with whoever created the transaction.
        /// </summary>
        public async Task ExecuteNonQueryAsync(FbTransaction transaction, params FormattableString[] formattables)
        {
            string statement = ToStatement(formattables);

            using (FbCommand command = new FbCommand(statement, transaction.Connection, transaction))
            {
                await ExecuteNonQueryAsync(command);
            }
        }

        public async Task<T> ExecuteScalarAsync<T>(string connectionString, params FormattableString[] formattables)
        {
            return await CommandAsync(connectionString, async command => await ExecuteScalarAsync<T>(command), formattables);
        }

        public async Task<T> ExecuteScalarAsync<T>(FbTransaction transaction, params FormattableString[] formattables)
        {
            return await CommandAsync(transaction, async command => await ExecuteScalarAsync<T>(command), formattables);
        }

        /// <summary>
        /// The reader is handed to scope while the command, transaction and connection are still
        /// open. Scope must finish reading before its task completes, because all three are
        /// disposed right after it returns.
        /// </summary>
        public async Task<T> ExecuteReaderAsync<T>(string connectionString, Func<FbDataReader, Task<T>> scope, params FormattableString[] formattables)
        {
            return await CommandAsync(connectionString, async command =>
            {
                FbDataReader reader = await ExecuteReaderAsync(command);

                return await scope(reader);
            }, formattables);
        }

        /// <summary>
        /// Nothing here commits. A scope whose changes must be kept has to commit the transaction
        /// itself before returning, since the transaction is disposed as soon as scope finishes.
        /// </summary>
        public async Task TransactionAsync(string connectionString, Func<FbTransaction, Task> scope)
        {
            await ConnectionAsync(connectionString, async connection =>
            {
                using (FbTransaction transaction = connection.BeginTransaction())
                {
                    await scope(transaction);
                }
            });
        }

        public async Task<T> TransactionAsync<T>(string connectionString, Func<FbTransaction, Task<T>> scope)
        {
            return await ConnectionAsync(connectionString, async connection =>
            {
                using (FbTransaction transaction = connection.BeginTransaction())
                {
                    return await scope(transaction);
                }
            });
        }

        private static async Task ConnectionAsync(string connectionString, Func<FbConnection, Task> scope)
        {
            using (FbConnection connection = new FbConnection(connectionString))
            {
                await connection.OpenAsync();
                await scope(connection);
            }
        }

        private static async Task<T> ConnectionAsync<T>(string connectionString, Func<FbConnection, Task<T>> scope)
        {
            using (FbConnection connection = new FbConnection(connectionString))
            {
                await connection.OpenAsync();
                return await scope(connection);
            }
        }

        /// <summary>
        /// Wraps TransactionAsync, which in turn wraps ConnectionAsync. Each scalar or reader call
        /// on a connection string therefore gets its own connection and its own uncommitted
        /// transaction.
        /// </summary>
        private async Task<T> CommandAsync<T>(string connectionString, Func<FbCommand, Task<T>> scope, params FormattableString[] formattables)
        {
            return await TransactionAsync(connectionString, async transaction =>
            {
                using (FbCommand command = new FbCommand(ToStatement(formattables), transaction.Connection, transaction))
                {
                    return await scope(command);
                }
            });
        }

        private static async Task<T> CommandAsync<T>(FbTransaction transaction, Func<FbCommand, Task<T>> scope, params FormattableString[] formattables)
        {
            using (FbCommand command = new FbCommand(ToStatement(formattables), transaction.Connection, transaction))
            {
                return await scope(command);
            }
        }

        private static async Task ExecuteNonQueryAsync(FbCommand command)
        {
            await command.ExecuteNonQueryAsync();
        }

        private static async Task<FbDataReader> ExecuteReaderAsync(FbCommand command)
        {
            return await command.ExecuteReaderAsync();
        }

        private static async Task<T> ExecuteScalarAsync<T>(FbCommand command)
        {
            // This is an unboxing cast, so for value types T must match the boxed runtime type
            // exactly. For example, a result boxed as long throws InvalidCastException when T is
            // int.
            return (T)await command.ExecuteScalarAsync();
        }

        private static string ToStatement(FormattableString[] formattables)
        {
            // Each argument is formatted with the invariant culture, so 1.5 is written as "1.5"
            // whatever the machine's locale. The values are written into the SQL text itself
            // rather than bound as parameters.
            IEnumerable<string> statements = formattables.Select(FormattableString.Invariant);
            // For example, $"A {1}" followed by $"B" becomes "A 1\nB", which is sent to the server
            // as a single command text.
            return string.Join("\n", statements);
        }
    }
}
