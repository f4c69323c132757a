/*
 * Binds a device's static and current network settings and copies them into a DeviceNetworkSetting
 * entity. Every value except DeviceId is optional and passes through unchanged, including null;
 * DeviceRequest uses this mapping for its nested network settings.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class DeviceNetworkSettingRequest
{
    public required int DeviceId { get; set; }
    public bool? IsUsingDhcp { get; set; }
    public string? StaticIpAddress { get; set; }
    public string? StaticSubnetMask { get; set; }
    public string? StaticDefaultRouter { get; set; }
    public string? CurrentIpAddress { get; set; }
    public string? CurrentSubnetMask { get; set; }
    public string? CurrentDefaultRouter { get; set; }
}

public static class DeviceNetworkSettingRequestExtensions
{
    /// <summary>
    /// Builds a new entity each call and leaves Device null, so the entity refers to its device
    /// only by DeviceId.
    /// </summary>
    public static DeviceNetworkSetting ToDeviceNetworkSetting(this DeviceNetworkSettingRequest request)
    {
        return new DeviceNetworkSetting
        {
            DeviceId = request.DeviceId,
            IsUsingDhcp = request.IsUsingDhcp,
            StaticIpAddress = request.StaticIpAddress,
            StaticSubnetMask = request.StaticSubnetMask,
            StaticDefaultRouter = request.StaticDefaultRouter,
            CurrentIpAddress = request.CurrentIpAddress,
            CurrentSubnetMask = request.CurrentSubnetMask,
            CurrentDefaultRouter = request.CurrentDefaultRouter,
            Device = null
        };
    }
}
