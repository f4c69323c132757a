/*
 * Stores restore point groups through Entity Framework Core: a group links to device snapshots,
 * and each snapshot holds its plugin data rows. Reads run untracked and map entities to DTOs.
 * AddGroupAsync links already stored snapshots to the new group by id and builds new snapshots for
 * the rest. CleanUpAsync trims automatic groups per device, unlinks that device's snapshots from
 * the older groups, deletes groups left empty, and then deletes that device's snapshots that are
 * in no group.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Dto;
using DeviceManagerServer.Repository.Entity;
using DeviceManagerServer.Repository.Exceptions;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

/// <summary>
/// Restore point groups, their device snapshots and the plugin data of each snapshot.
/// A snapshot may be shared by several groups; it is removed once no group holds it.
/// </summary>
public class RestorePointRepository(AdmDbContext context) : IRestorePointRepository
{
    /// <summary>
    /// The filtered Include loads only the snapshots of the requested devices, and groups holding
    /// none of them are left out. Example: for ids [5], a group holding devices 5 and 7 is returned
    /// with only device 5's snapshot.
    /// </summary>
    public async Task<List<RestorePointGroupDto>> GetGroupsAsync(List<int> deviceIds, bool filterOutAutomaticSameAsPrevious)
    {
        var groups = await context.RestorePointGroups
            .Include(g => g.RestorePointDevices.Where(d => deviceIds.Contains(d.DeviceId)))
            .ThenInclude(d => d.RestorePointData)
            .Where(g => g.RestorePointDevices.Any(d => deviceIds.Contains(d.DeviceId)))
            .AsNoTracking()
            .ToListAsync();

        var dtos = groups.Select(ToDto);
        if (filterOutAutomaticSameAsPrevious)
        {
            dtos = dtos.FilterOutAutomaticIdenticalToPreviousAutomatic();
        }
        return dtos.ToList();
    }

    public async Task<List<RestorePointDeviceDto>?> GetRestorePointDevicesAsync(List<int> restorePointDeviceIds)
    {
        var devices = await context.RestorePointDevices
            .Include(d => d.RestorePointData)
            .Where(d => restorePointDeviceIds.Contains(d.Id))
            .AsNoTracking()
            .ToListAsync();

        // Ids with no stored snapshot are skipped, so the list may be shorter than the input; no
        // match at all, including an empty id list, gives null instead of an empty list.
        return devices.Count == 0 ? null : devices.Select(ToDto).ToList();
    }

    public async Task<RestorePointGroupDto?> AddGroupAsync(RestorePointGroupDto restorePointGroupDto)
    {
        var group = new RestorePointGroup
        {
            Id = 0,
            GlobalId = restorePointGroupDto.GlobalId,
            Timestamp = restorePointGroupDto.Timestamp,
            Type = (int)restorePointGroupDto.Type,
            Description = restorePointGroupDto.Description,
        };

        foreach (var deviceDto in restorePointGroupDto.RestorePointDeviceDtos)
        {
            // A snapshot that is already stored is shared with the new group instead of copied; it
            // is read tracked, so the group's Add does not insert it again.
            var existing = deviceDto.Id == 0 ? null : await context.RestorePointDevices.AsTracking().FirstOrDefaultAsync(d => d.Id == deviceDto.Id);
            // An id that matches no stored snapshot is not an error: the snapshot is built anew
            // from the DTO's fields.
            if (existing != null)
            {
                group.RestorePointDevices.Add(existing);
                continue;
            }

            var device = new RestorePointDevice
            {
                Id = 0,
                DeviceId = deviceDto.DeviceId,
                DeviceModel = deviceDto.DeviceModel,
                FirmwareVersion = deviceDto.FirmwareVersion,
            };
            foreach (var data in deviceDto.PluginData)
            {
                // The navigation to the new snapshot lets EF Core fill in the foreign key on save,
                // replacing the 0 set here.
                device.RestorePointData.Add(new RestorePointData
                {
                    RestorePointDeviceId = 0,
                    PluginType = data.PluginType,
                    Data = data.Data,
                    RestorePointDevice = device,
                });
            }
            group.RestorePointDevices.Add(device);
        }

        // Adding the group marks it and every new snapshot and data row as added; the tracked
        // existing snapshots stay unchanged and only gain a link. All of it is written in one
        // SaveAsync.
        context.RestorePointGroups.Add(group);
        await SaveAsync();

        return ToDto(group);
    }

    /// <summary>
    /// Only automatic groups are trimmed. Example with restorePointsToKeep 2: a device in automatic
    /// groups at times t1 &lt; t2 &lt; t3 keeps t2 and t3, and t1 loses that device's snapshot and
    /// is deleted if no other snapshot is left in it.
    /// </summary>
    public async Task CleanUpAsync(List<int> deviceIds, int restorePointsToKeep)
    {
        foreach (var deviceId in deviceIds)
        {
            // Newest automatic groups of the device are kept; older ones lose the device's snapshot.
            // Read tracked (as the orphans below), so removing the device's snapshot from a
            // group's list is saved.
            var oldGroups = await context.RestorePointGroups
                .AsTracking()
                .Include(g => g.RestorePointDevices)
                .Where(g => g.Type == (int)RestorePointGroupType.Automatic &&
                            g.RestorePointDevices.Any(d => d.DeviceId == deviceId))
                .OrderByDescending(g => g.Timestamp)
                .Skip(restorePointsToKeep)
                .ToListAsync();

            foreach (var group in oldGroups)
            {
                // ToList copies the matches first, because removing from the collection while
                // enumerating it would throw.
                foreach (var device in group.RestorePointDevices.Where(d => d.DeviceId == deviceId).ToList())
                {
                    group.RestorePointDevices.Remove(device);
                }
                // A group is deleted only when no snapshot of any device is left; groups still
                // holding other devices' snapshots remain.
                if (group.RestorePointDevices.Count == 0)
                {
                    context.RestorePointGroups.Remove(group);
                }
            }
            // Saved before the orphan query, which runs in the database and would otherwise still
            // see the links removed only in memory.
            await SaveAsync();

            // A snapshot still linked to a manual group or to a kept automatic group is not an
            // orphan and stays.
            var orphans = await context.RestorePointDevices
                .AsTracking()
                .Where(d => d.DeviceId == deviceId && !d.RestorePointGroups.Any())
                .ToListAsync();
            context.RestorePointDevices.RemoveRange(orphans);
            await SaveAsync();
        }
    }

    private async Task SaveAsync()
    {
        try
        {
            await context.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            // Any DbUpdateException is turned into the repository's own exception type, so callers
            // can catch that one type.
            throw new DatabaseSaveChangesException();
        }
    }

    private static RestorePointGroupDto ToDto(RestorePointGroup group) => new()
    {
        Id = group.Id,
        GlobalId = group.GlobalId,
        Timestamp = group.Timestamp,
        Type = (RestorePointGroupType)group.Type,
        Description = group.Description,
        RestorePointDeviceDtos = group.RestorePointDevices.Select(ToDto).ToList(),
    };

    /// <summary>
    /// A null model or firmware version maps to an empty string, so DTO users never see null in
    /// those fields.
    /// </summary>
    private static RestorePointDeviceDto ToDto(RestorePointDevice device) => new()
    {
        Id = device.Id,
        DeviceId = device.DeviceId,
        DeviceModel = device.DeviceModel ?? string.Empty,
        FirmwareVersion = device.FirmwareVersion ?? string.Empty,
        PluginData = device.RestorePointData
            .Select(x => new RestorePointDataDto { PluginType = x.PluginType, Data = x.Data })
            .ToList(),
    };
}
