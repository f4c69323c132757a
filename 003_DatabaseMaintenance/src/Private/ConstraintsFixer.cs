/*
 * Removes child rows whose foreign-key value has no match in the parent table. The columns come as
 * "Table.Field" strings, for example "ORDERS.CUSTOMER_ID". Inside one transaction from the
 * database service it first counts the orphaned rows. It reports the count as progress, then
 * deletes those rows and commits. Firebird errors are rethrown as ConstraintCleanupException.
 */
using System.Data.Common;
using Axis.Core.Logging;
using Axis.Core.Threading;
using FirebirdSql.Data.FirebirdClient;
using System.Threading.Tasks;
using System;

namespace DatabaseMaintenance.Private
{
    internal class ConstraintsFixer : IConstraintsFixer
    {
        private readonly IDatabaseService databaseService;

        public ConstraintsFixer(IDatabaseService databaseService)
        {
            this.databaseService = databaseService;
        }

        public async Task CleanUpTableAsync(string connectionString, string foreignKey, string primaryKey, IPartialResult<MaintenanceProgress> partialResult)
        {
            // Splitting with count 2 cuts only at the first dot: "ORDERS.CUSTOMER_ID" gives
            // "ORDERS" and "CUSTOMER_ID", and "A.B.C" gives "A" and "B.C". Input with no dot
            // yields one element, so reading index 1 throws.
            var childTableAndField = foreignKey.Split(new[] { '.' }, count: 2);
            var childTable = childTableAndField[0];
            foreignKey = childTableAndField[1];
            var parentTableAndField = primaryKey.Split(new[] { '.' }, count: 2);
            var parentTable = parentTableAndField[0];
            primaryKey = parentTableAndField[1];

            Log.Info($"Processing {childTable} and {parentTable} table");

            try
            {
                await databaseService.TransactionAsync(connectionString, async (transaction) =>
                {
                    // The query is passed as two FormattableString pieces. The count is cast to
                    // BIGINT so that it matches the long requested from ExecuteScalarAsync.
                    FormattableString firstStep = $@"SELECT CAST (COUNT(*) AS BIGINT) FROM {childTable} WHERE {foreignKey} NOT IN";
                    FormattableString lastStep = $@"(SELECT {primaryKey} FROM {parentTable});";
                    var constraintViolationsCount = await databaseService.ExecuteScalarAsync<long>(transaction, firstStep, lastStep);

                    if (constraintViolationsCount == 0)
                    {
                        Log.Info($@"Found no violations of foreign key constraint in {childTable}");
                        // Returning here leaves the lambda without calling Commit, because nothing
                        // has been changed.
                        return;
                    }

                    Log.Info($@"Found {constraintViolationsCount} violations of foreign key constraint");
                    string foundViolations = FormattableString.Invariant($@"Found {constraintViolationsCount} violations of foreign key constraint in {childTable}");
                    partialResult.Report(MaintenanceProgressStep.ForeignKeyViolationsFound, foundViolations);

                    FormattableString secondStep = $@"DELETE FROM {childTable} WHERE {foreignKey} NOT IN ";
                    FormattableString thirdStep = $@"(SELECT {primaryKey} FROM {parentTable});";
                    await databaseService.ExecuteNonQueryAsync(transaction, secondStep, thirdStep);
                    // The commit is explicit and comes only after the delete has succeeded.
                    transaction.Commit();

                    Log.Info($@"Violations on {childTable} repaired.");
                });
            }
            catch (FbException exception)
            {
                Log.Warn("Clean up in {0} failed: {1}", foreignKey, exception.Message);
                // By this point foreignKey holds only the field part of the original argument, so
                // the message names the column without its table.
                throw new ConstraintCleanupException(FormattableString.Invariant($@"Clean up in {foreignKey} failed."), exception);
            }
        }
    }
}
