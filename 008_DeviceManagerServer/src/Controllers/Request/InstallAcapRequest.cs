/*
 * Binds an uploaded package file together with the ids of the devices it targets.
 */
using Microsoft.AspNetCore.Http;

namespace DeviceManagerServer.Controllers.Request;

public class InstallAcapRequest
{
    public required IFormFile AcapData { get; set; }
    public required IEnumerable<int> DeviceIds { get; set; }
}
