using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Restart;

public interface IRestartClient
{
    /// Restarts the device using either VAPIX param.cgi request or the ONVIF SOAP SystemReboot method.
    Task RestartDeviceAsync(ConnectInfo connectInfo, CancellationToken ct);
}

public interface IRestartClientFactory
{
    /// <summary>
    /// Picks the restart transport from the firmware version alone, with no connection info and no
    /// I/O.
    /// </summary>
    IRestartClient Create(FirmwareVersion firmwareVersion);
}
