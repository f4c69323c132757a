/*
 * Restore point record for one device: two integer ids, model and firmware strings, and a list of
 * per-plugin data, all non-null by default.
 */
namespace DeviceManagerServer.Repository.Dto;

public class RestorePointDeviceDto
{
    public int Id { get; set; }
    public int DeviceId { get; set; }
    public string DeviceModel { get; set; } = string.Empty;
        
    public string FirmwareVersion { get; set; } = string.Empty;
        
    public List<RestorePointDataDto> PluginData { get; set; } = [];
}
