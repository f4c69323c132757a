/*
 * Removes automatic restore point groups whose device set matches the automatic group kept just
 * before them, and keeps every non-automatic group. Groups are sorted by timestamp first. Each
 * automatic group is then compared with the last automatic group that was kept, using a helper
 * that compares the sorted device IDs of both groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceManagerServer.Repository.Dto;
using DeviceManagerServer.Repository.Entity;

namespace DeviceManagerServer.Repository.Database;

internal static class RestorePointExtension
{
	public static IEnumerable<RestorePointGroupDto> FilterOutAutomaticIdenticalToPreviousAutomatic(this IEnumerable<RestorePointGroupDto> groups)
	{
		var orderedGroups = groups.OrderBy(x => x.Timestamp); // Without this automatic backups will sometimes appear in the wrong order in the output, and since we might not show them, that would affect others
		var filteredGroups = new List<RestorePointGroupDto>();
		// This holds the last automatic group that was kept, not the last group seen, so a
		// non-automatic group in between does not reset it. For example, Automatic{1,2}, Manual,
		// Automatic{1,2} keeps the first two groups and drops the third.
		RestorePointGroupDto? lastAppendedAutomatic = null;
		foreach (var group in orderedGroups)
		{
			// The first automatic group is always kept, because the helper returns false while
			// lastAppendedAutomatic is still null.
			if (group.Type == RestorePointGroupType.Automatic && !HaveSameRestorePointDevices(lastAppendedAutomatic, group))
			{
				filteredGroups.Add(group);
				lastAppendedAutomatic = group;
			}
			else if (group.Type != RestorePointGroupType.Automatic)
			{
				filteredGroups.Add(group);
			}
		}
		return filteredGroups;
	}

	private static bool HaveSameRestorePointDevices(RestorePointGroupDto? g1, RestorePointGroupDto? g2)
	{
		if (g1 == null || g2 == null)
		{
			return false;
		}

		if (g1.RestorePointDeviceDtos.Count != g2.RestorePointDeviceDtos.Count)
		{
			return false;
		}

		// Sorting the IDs makes the check independent of order. Duplicates count by position, so
		// {1,1,2} and {1,2,2} differ at index 1.
		var g1Ids = g1.RestorePointDeviceDtos
			.Select(x => x.Id)
			.Order()
			.ToList();
		var g2Ids = g2.RestorePointDeviceDtos
			.Select(x => x.Id)
			.Order()
			.ToList();

		for (int i = 0; i < g1Ids.Count; i++)
		{
			if (g1Ids[i] != g2Ids[i])
			{
				return false;
			}
		}

		return true;
	}
}
