namespace DeviceManagerServer.Domain.Device;

/// <summary>
/// Base of the errors a device reports back.
/// </summary>
public class DeviceException : Exception
{
    public DeviceException()
    {
    }

    public DeviceException(string message) : base(message)
    {
    }
}
