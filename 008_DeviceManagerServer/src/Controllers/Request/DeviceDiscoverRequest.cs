/*
 * Optional discovery filters: an IP address range, model name and MAC address.
 */
namespace DeviceManagerServer.Controllers.Request;

public class DeviceDiscoverRequest
{
    public string? IpAddressLower { get; set; }
    public string? IpAddressUpper { get; set; }
    public string? ModelName { get; set; }
    public string? MacAddress { get; set; }
}
