/*
 * Declares the two-step maintenance entry: build a MaintenanceInfo from parameters, then run it
 * while reporting progress.
 */
using Axis.Core.Threading;
using System.Threading.Tasks;

namespace DatabaseMaintenance
{
    public interface IMaintenance
    {
        Task<MaintenanceInfo> GetMaintenanceInfoAsync(MaintenanceParameters parameters);
        Task<MaintenanceResult> PerformMaintenanceAsync(MaintenanceInfo maintenanceInfo, IPartialResult<MaintenanceProgress> partialResult);
    }
}
