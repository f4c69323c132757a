/*
 * Declares a cleanup of one foreign-key column against a primary-key column, both written as
 * TABLE.COLUMN strings.
 */
using Axis.Core.Threading;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private
{
    internal interface IConstraintsFixer
    {
        Task CleanUpTableAsync(string connectionString,
                               string foreignKey,
                               string primaryKey,
                               IPartialResult<MaintenanceProgress> partialResult);
    }
}
