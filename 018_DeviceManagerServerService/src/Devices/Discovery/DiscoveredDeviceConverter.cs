/*
 * Maps a Bonjour DeviceInfo to a DiscoveredDevice. It uses the serial number when the MAC address
 * is empty and empty strings for missing addresses. It uses the HTTPS port unless that is 0, and
 * then the HTTP port.
 */
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.Service.Devices.Discovery;

public static class DiscoveredDeviceConverter
{
    public static DiscoveredDevice ToDiscoveredDevice(this Axis.DeviceDiscovery.Bonjour.DeviceInfo deviceInfo)
    {
        return new DiscoveredDevice(
            deviceInfo.MacAddress != string.Empty ? deviceInfo.MacAddress : deviceInfo.SerialNumber,
            deviceInfo.NiceName,
            deviceInfo.IpV4Address?.ToString() ?? string.Empty,
            deviceInfo.IpV4LinkLocalAddress?.ToString() ?? string.Empty,
            deviceInfo.HttpsPort != 0 ? deviceInfo.HttpsPort : deviceInfo.HttpPort);
    }
}
