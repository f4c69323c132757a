/*
 * Declares async restore point storage that works only with DTOs. It fetches groups by device ids
 * with a filterOutAutomaticSameAsPrevious flag, looks up restore point devices, adds a group, and
 * cleans up while keeping a given count.
 */
using DeviceManagerServer.Controllers.Dtos;

namespace DeviceManagerServer.Repository.Database;

public interface IRestorePointRepository
{
    public Task<List<RestorePointGroupDto>> GetGroupsAsync(List<int> deviceIds, bool filterOutAutomaticSameAsPrevious);
    public Task<List<RestorePointDeviceDto>> GetRestorePointDevicesAsync(List<int> restorePointDeviceIds);
    public Task<RestorePointGroupDto> AddGroupAsync(RestorePointGroupDto restorePointGroupDto);
    public Task CleanUpAsync(List<int> deviceIds, int restorePointsToKeep);
}
