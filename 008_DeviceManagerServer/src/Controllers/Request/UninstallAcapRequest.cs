/*
 * Names a package to remove and the ids of the devices to remove it from.
 */
namespace DeviceManagerServer.Controllers.Request;

public class UninstallAcapRequest
{
    public required string AcapName { get; set; }
    public required IEnumerable<int> DeviceIds { get; set; }
}
