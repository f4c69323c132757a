/*
 * Pairs a model's core information, never null by default, with optional support information.
 */
namespace DeviceManagerServer.Controllers.Dtos;

public class DeviceModelDto
{
    public DeviceModelCoreInfoDto CoreInfo { get; set; } = new DeviceModelCoreInfoDto();

    public DeviceModelSupportInfoDto? SupportInfo { get; set; }
}
