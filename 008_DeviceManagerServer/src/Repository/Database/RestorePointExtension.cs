/*
 * Removes repeated automatic restore-point groups. Groups are walked in ascending timestamp order
 * and every non-automatic group is kept. An automatic group is kept only when its device ids
 * differ from the last automatic group kept. For example, automatic {1,2} at t1, manual at t2 and
 * automatic {2,1} at t3 yield only the first two.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Services.Entities;

namespace DeviceManagerServer.Repository.Database;

internal static class RestorePointExtension
{
    public static IEnumerable<RestorePointGroupDto> FilterOutAutomaticIdenticalToPreviousAutomatic(
        this IEnumerable<RestorePointGroupDto> groups)
    {
        var sorted = groups.OrderBy(x => x.Timestamp);

        var filteredList = new List<RestorePointGroupDto>();

        // Starts as null, so the first automatic group always compares as different and is kept.
        RestorePointGroupDto? previousAutomaticRestorePointGroup = null;

        foreach (var g in sorted)
        {
            // Keep if:
            // - It's not automatic (keep all) OR
            // - It's automatic AND its devices differ from the previous automatic one
            if (g.Type == RestorePointGroupType.Automatic &&
                !HaveSameRestorePointDevices(previousAutomaticRestorePointGroup, g))
            {
                filteredList.Add(g);
                previousAutomaticRestorePointGroup = g;
            }
            else
            {
                if (g.Type != RestorePointGroupType.Automatic)
                {
                    filteredList.Add(g);
                }
            }
        }

        return filteredList;
    }


    private static bool HaveSameRestorePointDevices(RestorePointGroupDto? g1, RestorePointGroupDto? g2)
    {
        if (g1 == null || g2 == null)
        {
            return false;
        }

        if (g1.RestorePointDeviceDtos.Count != g2.RestorePointDeviceDtos.Count)
            return false;

        // Ids are sorted, so their order within a group does not matter. Equal counts were already
        // checked, so both lists have the same length for the index loop.
        var list1 = g1.RestorePointDeviceDtos.Select(x => x.Id)
            .Order()
            .ToList();
        var list2 = g2.RestorePointDeviceDtos.Select(x => x.Id)
            .Order()
            .ToList();

        for (var i = 0; i < list1.Count; i++)
        {
            if (list1[i] != list2[i])
                return false;
        }

        return true;
    }
}
