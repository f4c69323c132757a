/*
 * Declares a check whether an IPv4 address lies within a subnet.
 */
using System.Net;

namespace DeviceManagerServer.Service.Devices.Discovery;

public interface ISubnetService
{
    bool IsIpv4AddressWithinASubnet(IPAddress ipAddress);
}
