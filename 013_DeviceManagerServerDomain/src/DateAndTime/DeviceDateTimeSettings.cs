/*
 * Bundles a device's clock reading, DST flag and NTP server address into one value.
 */
namespace DeviceManagerServer.Domain.DateAndTime
{
	public record DeviceDateTimeSettings(
		DateTimeOffset DateTime, 
		bool DstEnabled, 
		NtpServerAddress NtpServerAddress);
}
