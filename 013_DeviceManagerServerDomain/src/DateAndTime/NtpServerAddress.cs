/*
 * Wraps an NTP server address string in its own record, with no validation.
 */
namespace DeviceManagerServer.Domain.DateAndTime
{
	public record NtpServerAddress(string Value);
}
