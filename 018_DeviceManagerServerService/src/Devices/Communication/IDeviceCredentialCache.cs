using System.Net;

namespace DeviceManagerServer.Service.Devices.Communication;

/// <summary>
/// Gives the stored credential of the device a request goes to.
/// </summary>
public interface IDeviceCredentialCache : ICredentials
{
}
