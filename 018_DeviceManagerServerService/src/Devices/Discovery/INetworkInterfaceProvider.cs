/*
 * Declares a source of the host's network interfaces.
 */
using System.Net.NetworkInformation;

namespace DeviceManagerServer.Service.Devices.Discovery;

public interface INetworkInterfaceProvider
{
    NetworkInterface[] GetAllNetworkInterfaces();
}
