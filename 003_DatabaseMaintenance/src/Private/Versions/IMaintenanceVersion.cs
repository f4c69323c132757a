/*
 * Declares a maintenance strategy for one kind of database; IsCompatible lets a caller match an
 * implementation to a database's version number and type string.
 */
using Axis.Core.Threading;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private.Versions
{
    public interface IMaintenanceVersion
    {
        bool IsCompatible(int dbVersion, string dbType);
        MaintenanceInfo GetMaintenanceInformation(MaintenanceParameters parameters);
        Task<MaintenanceResult> PerformMaintenanceAsync(MaintenanceInfo maintenanceInfo, IPartialResult<MaintenanceProgress> partialResult);
    }
}
