/*
 * Entity describing a firmware by id, version, track and hash, with a list of hardware id rows,
 * empty by default.
 */
namespace DeviceManagerServer.Models.Entities;

public class Firmware
{
    public required int FirmwareId { get; set; }
    public required string Version { get; set; }
    public required string Track { get; set; }
    public required string Hash { get; set; }
    public ICollection<FirmwareHwId> HwIds { get; set; } = new List<FirmwareHwId>();
}
