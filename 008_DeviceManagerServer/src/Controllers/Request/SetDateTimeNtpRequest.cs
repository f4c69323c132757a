/*
 * Names the devices whose clock should follow an NTP server, together with that server's address
 * and a time zone given as text.
 */
namespace DeviceManagerServer.Controllers.Request;

public class SetDateTimeNtpRequest
{
    public required List<int> DeviceIds { get; set; }
    public required string NtpServerAddress { get; set; }
    public required string TimeZoneInfo { get; set; }
}
