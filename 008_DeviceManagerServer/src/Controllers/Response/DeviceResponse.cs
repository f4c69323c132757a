/*
 * Maps a Device entity to the DeviceResponse sent to clients. Scalar fields are copied directly,
 * and each related entity (warranty, network setting, certificate setting, VAPIX property, tags)
 * goes through its own To...Response extension, so the whole device graph becomes response types
 * in one call.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

/// <summary>
/// Represents a device.
/// </summary>
public sealed class DeviceResponse
{
    public int DeviceId { get; set; }
    public string Macaddress { get; set; }
    public string Model { get; set; }
    public string Manufacturer { get; set; }
    public string FirmwareVersion { get; set; }
    public string Address { get; set; }
    public int? ApiMode { get; set; }
    public string Hostname { get; set; }
    public int? HttpPort { get; set; }
    public int? HttpsPort { get; set; }
    public int? SecurityMode { get; set; }
    public string DeviceUsername { get; set; }
    /// <summary>
    /// ToDeviceResponse does not assign this property, so responses built by that method carry null
    /// here.
    /// </summary>
    public string? DevicePassword { get; set; }
    public string InterfaceId { get; set; }
    public string? ProductType { get; set; }
    public DeviceWarrantyResponse? DeviceWarranty { get; set; }
    public DeviceNetworkSettingResponse? DeviceNetworkSetting { get; set; }
    public DeviceCertificateSettingResponse? DeviceCertificateSetting { get; set; }
    public VapixPropertyResponse? VapixProperty { get; set; }
    /// <summary>
    /// Defaults to an empty array, so a response always has a tag list to enumerate.
    /// </summary>
    public DeviceTagResponse[] DeviceTags { get; set; } = [];
}

public static class DeviceResponseExtensions
{
    public static DeviceResponse ToDeviceResponse(this Device device)
    {
        // The null-conditional calls leave each nested response null when the related entity is
        // absent. DeviceTags is enumerated directly, so device.DeviceTags must not be null.
        var r = new DeviceResponse
        {
            DeviceId = device.DeviceId,
            Macaddress = device.Macaddress,
            Address = device.Address,
            ApiMode = device.ApiMode,
            DeviceUsername = device.DeviceUsername,
            FirmwareVersion = device.FirmwareVersion,
            Hostname = device.Hostname,
            HttpPort = device.HttpPort,
            HttpsPort = device.HttpsPort,
            InterfaceId = device.InterfaceId,
            Manufacturer = device.Manufacturer,
            Model = device.Model,
            ProductType = device.ProductType,
            SecurityMode = device.SecurityMode,
            DeviceWarranty = device.DeviceWarranty?.ToDeviceWarrantyResponse(),
            DeviceNetworkSetting = device.DeviceNetworkSetting?.ToDeviceNetworkSettingResponse(),
            DeviceCertificateSetting = device.DeviceCertificateSetting?.ToDeviceCertificateSettingResponse(),
            VapixProperty = device.VapixProperty?.ToVapixPropertyResponse(),
            DeviceTags = device.DeviceTags.Select(t => t.ToDeviceTagResponse()).ToArray(),
        };
        return r;
    }
}
