/*
 * Collects every unicast address, with its prefix length, from network interfaces that are up.
 * Interfaces in any other state are skipped, and the list is empty when none are up.
 */
using System.Net.NetworkInformation;

namespace DeviceManagerServer.Service.Devices.Discovery;

public class NetworkInterfaceService(INetworkInterfaceProvider networkInterfaceProvider) : INetworkInterfaceService
{
    public IEnumerable<UnicastIPAddressInformation> GetSubnetsInfo()
    {
        var result = new List<UnicastIPAddressInformation>();

        foreach (var networkInterface in networkInterfaceProvider.GetAllNetworkInterfaces().Where(x => x.OperationalStatus == OperationalStatus.Up))
        {
            var ipProperties = networkInterface.GetIPProperties();
            result.AddRange(ipProperties.UnicastAddresses);
        }

        return result;
    }
}
