/*
 * Declares asynchronous restore-point operations over DTOs: reading groups for given device ids,
 * reading restore-point devices by id, adding a group, and a clean-up given a count to keep.
 */
using DeviceManagerServer.Repository.Dto;

namespace DeviceManagerServer.Repository.Database;

public interface IRestorePointRepository
{
    Task<List<RestorePointGroupDto>> GetGroupsAsync(List<int> deviceIds, bool filterOutAutomaticSameAsPrevious);

    Task<List<RestorePointDeviceDto>?> GetRestorePointDevicesAsync(List<int> restorePointDeviceIds);

    Task<RestorePointGroupDto?> AddGroupAsync(RestorePointGroupDto restorePointGroupDto);

    Task CleanUpAsync(List<int> deviceIds, int restorePointsToKeep);
}
