/*
 * Adds a check that an IP address belongs to the IPv4 family.
 */
using System.Net.Sockets;

namespace DeviceManagerServer.Service.Devices.Discovery;

public static class IpAddressExtensions
{
    public static bool IsIpv4(this System.Net.IPAddress ipAddress)
        => ipAddress.AddressFamily == AddressFamily.InterNetwork;
}
