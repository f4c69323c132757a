/*
 * Declares retrieval of unicast address information for subnets.
 */
using System.Net.NetworkInformation;

namespace DeviceManagerServer.Service.Devices.Discovery;

public interface INetworkInterfaceService
{
    IEnumerable<UnicastIPAddressInformation> GetSubnetsInfo();
}
