/*
 * Gives a tag's id and name together with the ids of the devices linked to it.
 */
using DeviceManagerServer.Models.Entities;
using System.Collections.Generic;

namespace DeviceManagerServer.Controllers.Dtos;

public class DeviceTagDto
{
    public int Id { get; set; }

    public string? Name { get; set; }

    public List<int> DeviceIds { get; set; } = new List<int>();

    /// <summary>
    /// Each element of the tag's Devices collection is projected to its DeviceId in order,
    /// duplicates included; an empty collection gives an empty list.
    /// </summary>
    public static DeviceTagDto FromEntity(DeviceTag deviceTag) => new()
    {
        Id = deviceTag.Id,
        Name = deviceTag.Name,
        DeviceIds = deviceTag.Devices.Select(d => d.DeviceId).ToList()
    };
}
