/*
 * Names the two URL schemes that SecurityModeUtils pairs with an authentication scheme.
 */
namespace DeviceManagerServer.Domain.Device
{
	public enum HttpScheme
	{
		Http,
		Https
	}
}
