/*
 * Names the devices to set to a fixed date and time, with a time zone given as text.
 */
namespace DeviceManagerServer.Controllers.Request;

public class SetDateTimeRequest
{
    public required List<int> DeviceIds { get; set; }
    public required DateTime DateTime { get; set; }
    public required string TimeZoneInfo { get; set; }
}
