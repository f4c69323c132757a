/*
 * Tells whether an IPv4 address lies in the subnet of any unicast address on an interface that is
 * up. IPv6 inputs and IPv6 interface addresses never match.
 */
using DeviceManagerServer.Domain.Device;

using System.Net;
using System.Net.NetworkInformation;

namespace DeviceManagerServer.Service.Devices.Discovery;

public class SubnetService(INetworkInterfaceService networkInterfaceService) : ISubnetService
{
    public bool IsIpv4AddressWithinASubnet(IPAddress ipAddress)
    {
        if (!ipAddress.IsIpv4())
        {
            return false;
        }
        return networkInterfaceService.GetSubnetsInfo().Any(subnetInfo => IsIpv4InSubnet(subnetInfo, ipAddress));
    }

    private static bool IsIpv4InSubnet(UnicastIPAddressInformation subnetInfo, IPAddress ipAddress)
    {
        if (!subnetInfo.Address.IsIpv4())
        {
            return false;
        }

        var ipBytes = ipAddress.GetAddressBytes();
        var subnetAddressBytes = subnetInfo.Address.GetAddressBytes();
        var maskBytes = new PrefixLength(subnetInfo.PrefixLength).ToSubnetMaskBytes();

        for (var i = 0; i < 4; i++)
        {
            if ((ipBytes[i] & maskBytes[i]) != (subnetAddressBytes[i] & maskBytes[i]))
            {
                return false;
            }
        }
        return true;
    }
}
