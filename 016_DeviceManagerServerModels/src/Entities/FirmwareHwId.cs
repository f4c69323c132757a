/*
 * Row pairing a firmware id with one hardware id string.
 */
namespace DeviceManagerServer.Models.Entities;

public class FirmwareHwId
{
    public required int FirmwareId { get; set; }
    public required string HwId { get; set; }
}
