using System.Threading.Tasks;
using Axis.Core.Threading;
using DatabaseMaintenance;

namespace Admin.Database
{
    public interface IDatabaseMaintenanceService
    {
        Task<MaintenanceInfo> GetMaintenanceInfoAsync();

        Task<MaintenanceResult> MaintainDatabaseAsync(MaintenanceInfo maintenanceInfo, IPartialResult<MaintenanceProgress> maintenanceProgress);

        Task<bool> DiskHasEnoughSpaceAsync(long databaseSize);

        long GetMinimumFreeSpace(long databaseSize);
    }
}
