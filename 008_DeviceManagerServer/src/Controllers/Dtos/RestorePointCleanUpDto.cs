/*
 * Gives a maximum count of automatic restore points and the ids of the devices it applies to.
 */
using System.Collections.Generic;

namespace DeviceManagerServer.Controllers.Dtos;

public class RestorePointCleanUpDto
{
    public int MaxNumberOfAutomaticRestorePoints { get; set; }

    public List<int> DeviceIds { get; set; } = new List<int>();
}
