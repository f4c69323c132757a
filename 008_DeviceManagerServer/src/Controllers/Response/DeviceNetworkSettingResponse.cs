/*
 * Defines the response for a device's network settings and an extension method that copies a
 * DeviceNetworkSetting entity into it. The configured static values and the current values are
 * kept as separate fields.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public class DeviceNetworkSettingResponse
{
    public int? DeviceId { get; set; }
    /// <summary>
    /// Every member is nullable, so a setting the entity lacks reaches the client as null instead
    /// of a default such as false or zero.
    /// </summary>
    public bool? IsUsingDhcp { get; set; }
    public string? StaticIpAddress { get; set; }
    public string? StaticSubnetMask { get; set; }
    /// <summary>
    /// Carries the prefix length next to the dotted subnet mask. Each is copied on its own, and
    /// nothing here derives one from the other.
    /// </summary>
    public int? StaticPrefixLength { get; set; }
    public string? StaticDefaultRouter { get; set; }
    public string? CurrentIpAddress { get; set; }
    public string? CurrentSubnetMask { get; set; }
    public int? CurrentPrefixLength { get; set; }
    public string? CurrentDefaultRouter { get; set; }
}

public static class DeviceNetworkSettingResponseExtensions
{
    public static DeviceNetworkSettingResponse ToDeviceNetworkSettingResponse(this DeviceNetworkSetting networkSetting)
    {
        // This is a plain one-to-one copy. A field added to the response must also be assigned
        // here, or it stays null.
        return new DeviceNetworkSettingResponse
        {
            DeviceId = networkSetting.DeviceId,
            IsUsingDhcp = networkSetting.IsUsingDhcp,
            StaticIpAddress = networkSetting.StaticIpAddress,
            StaticSubnetMask = networkSetting.StaticSubnetMask,
            StaticPrefixLength = networkSetting.StaticPrefixLength,
            StaticDefaultRouter = networkSetting.StaticDefaultRouter,
            CurrentIpAddress = networkSetting.CurrentIpAddress,
            CurrentSubnetMask = networkSetting.CurrentSubnetMask,
            CurrentPrefixLength = networkSetting.CurrentPrefixLength,
            CurrentDefaultRouter = networkSetting.CurrentDefaultRouter,
        };
    }
}
