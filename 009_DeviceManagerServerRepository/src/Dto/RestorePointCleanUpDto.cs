/*
 * Device id list, empty by default, and an integer limit on automatic restore points.
 */
namespace DeviceManagerServer.Repository.Dto;

public class RestorePointCleanUpDto
{
    public List<int> DeviceIds { get; set; } = [];
    public int MaxNumberOfAutomaticRestorePoints { get; set; }
}
