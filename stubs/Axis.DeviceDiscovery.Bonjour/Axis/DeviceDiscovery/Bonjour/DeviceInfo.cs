// Stand-in for the maker's Axis.DeviceDiscovery.Bonjour library: DeviceInfo, written from its callers.
using System.Net;

namespace Axis.DeviceDiscovery.Bonjour;

public class DeviceInfo
{
    public string MacAddress { get; set; } = string.Empty;

    public string SerialNumber { get; set; } = string.Empty;

    public string NiceName { get; set; } = string.Empty;

    public IPAddress? IpV4Address { get; set; }

    public IPAddress? IpV4LinkLocalAddress { get; set; }

    public int HttpPort { get; set; }

    public int HttpsPort { get; set; }
}
