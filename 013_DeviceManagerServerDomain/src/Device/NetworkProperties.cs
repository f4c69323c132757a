/*
 * Holds a device's DHCP flag plus nullable static and current IP addresses, prefix lengths and
 * default routers.
 */
namespace DeviceManagerServer.Domain.Device
{
	public record NetworkProperties(
		bool IsUsingDhcp,
		string? StaticIpAddress,
		PrefixLength? StaticPrefixLength,
		string? StaticDefaultRouter,
		string? CurrentIpAddress,
		PrefixLength? CurrentPrefixLength,
		string? CurrentDefaultRouter
	);
}
