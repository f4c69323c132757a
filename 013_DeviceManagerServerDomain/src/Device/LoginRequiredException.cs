/*
 * Device error for when a new security mode is required, with a fixed message.
 */
namespace DeviceManagerServer.Domain.Device
{
	public class LoginRequiredException() : DeviceException("New security mode is required.");
}
