/*
 * Marks a restore-point group as manual (0) or automatic (1).
 */
namespace DeviceManagerServer.Repository.Entity;

public enum RestorePointGroupType
{
    Manual = 0,
    Automatic = 1
}
