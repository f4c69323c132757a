/*
 * Binds a full device description from a request and converts it into a Device entity. ToDevice
 * copies the scalar fields and, when present, also converts the nested DeviceNetworkSettingRequest
 * and VapixPropertyRequest through their own mappings. One call therefore yields a device with its
 * related entities attached, or with those left null when the request omits them.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request
{
    public sealed class DeviceRequest
    {
        /// <summary>
        /// Nullable so that a request without an id still maps, as DeviceId 0.
        /// </summary>
        public int? DeviceId { get; set; }
        public string? Macaddress { get; set; }
        public string? Model { get; set; }
        public string? Manufacturer { get; set; }
        public string? FirmwareVersion { get; set; }
        public string? Address { get; set; }
        public int? ApiMode { get; set; }
        public string? Hostname { get; set; }
        public int? HttpPort { get; set; }
        public int? HttpsPort { get; set; }
        public int? SecurityMode { get; set; }
        public string? DeviceUsername { get; set; }
        public string? DevicePassword { get; set; }
        public string? InterfaceId { get; set; }
        public string? ProductType { get; set; }
        public DeviceNetworkSettingRequest? NetworkSettingRequest { get; set; }
        /// <summary>
        /// When null, ToDevice leaves VapixProperty null instead of calling ToVapixProperty.
        /// </summary>
        public VapixPropertyRequest? VapixPropertyRequest { get; set; }
    }

    public static class DeviceRequestExtensions
    {
        public static Device ToDevice(this DeviceRequest request)
        {
            // A missing id becomes 0 and a missing Address becomes an empty string; every other
            // null is copied as null.
            return new Device
            {
                DeviceId = request.DeviceId ?? 0,
                Macaddress = request.Macaddress,
                Model = request.Model,
                Manufacturer = request.Manufacturer,
                FirmwareVersion = request.FirmwareVersion,
                Address = request.Address ?? "",
                ApiMode = request.ApiMode,
                Hostname = request.Hostname,
                HttpPort = request.HttpPort,
                HttpsPort = request.HttpsPort,
                SecurityMode = request.SecurityMode,
                DeviceUsername = request.DeviceUsername,
                DevicePassword = request.DevicePassword,
                InterfaceId = request.InterfaceId,
                ProductType = request.ProductType,
                DeviceNetworkSetting = request.NetworkSettingRequest?.ToDeviceNetworkSetting(),
                VapixProperty = request.VapixPropertyRequest?.ToVapixProperty()
            };
        }
    }
}
