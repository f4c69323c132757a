/*
 * Exposes the system network-interface list through an injectable interface.
 */
using System.Net.NetworkInformation;

namespace DeviceManagerServer.Service.Devices.Discovery;

public class NetworkInterfaceProvider : INetworkInterfaceProvider
{
    public NetworkInterface[] GetAllNetworkInterfaces()
    {
        return NetworkInterface.GetAllNetworkInterfaces();
    }
}
