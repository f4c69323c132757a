namespace DeviceManagerServer.Domain.Device;

/// <summary>
/// A device found by an <see cref="DeviceDiscover.IDeviceFinder"/>.
/// </summary>
public interface IDevice
{
}
