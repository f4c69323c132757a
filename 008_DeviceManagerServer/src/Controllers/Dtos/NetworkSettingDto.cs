/*
 * Carries a device's configured static addressing next to the addressing it currently uses, plus a
 * DHCP flag. ToEntity copies every field unchanged into a new DeviceNetworkSetting.
 */
using DeviceManagerServer.Models.Entities;
namespace DeviceManagerServer.Controllers.Dtos;

public class NetworkSettingDto
{
    public int DeviceId { get; set; }

    /// <summary>
    /// A null here passes through to the entity as null, which is distinct from false.
    /// </summary>
    public bool? IsUsingDhcp { get; set; }

    /// <summary>
    /// Addresses and masks stay plain strings; nothing here parses or validates them.
    /// </summary>
    public string? StaticIpAddress { get; set; }

    public string? StaticSubnetMask { get; set; }

    public string? StaticDefaultRouter { get; set; }

    public string? CurrentIpAddress { get; set; }

    public string? CurrentSubnetMask { get; set; }

    public string? CurrentDefaultRouter { get; set; }

    public DeviceNetworkSetting ToEntity() => new()
    {
        DeviceId = DeviceId,
        IsUsingDhcp = IsUsingDhcp,
        StaticIpAddress = StaticIpAddress,
        StaticSubnetMask = StaticSubnetMask,
        StaticDefaultRouter = StaticDefaultRouter,
        CurrentIpAddress = CurrentIpAddress,
        CurrentSubnetMask = CurrentSubnetMask,
        CurrentDefaultRouter = CurrentDefaultRouter,
    };
}
