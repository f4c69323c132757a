/*
 * Maps a device tag to a response that lists its id, its name and the ids of the devices carrying
 * it.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public class DeviceTagResponse
{
    public int Id { get; set; }
    public string Name { get; set; }
    public List<int> DeviceIds { get; set; } = [];
}

public static class DeviceTagResponseExtensions
{
    public static DeviceTagResponse ToDeviceTagResponse(this DeviceTag deviceTag)
    {
        return new DeviceTagResponse
        {
            Id = deviceTag.Id,
            Name = deviceTag.Name,
            DeviceIds = deviceTag.Devices.Select(y => y.DeviceId).ToList(),
        };
    }
}
