/*
 * Manual has value 0, so an unset value reads as Manual.
 */
namespace DeviceManagerServer.Services.Entities;

public enum RestorePointGroupType
{
    Manual, 
    Automatic
}
