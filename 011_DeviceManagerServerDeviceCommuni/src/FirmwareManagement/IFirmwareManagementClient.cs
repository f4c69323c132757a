using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.FirmwareManagement;
namespace DeviceManagerServer.DeviceCommunication.Service.FirmwareManagement;

/// <summary>
/// Client for interacting with the firmware management system.
/// </summary>
public interface IFirmwareManagementClient
{
    /// <summary>
    /// Retrieves the status of the firmware on a device.
    /// </summary>
    /// <param name="connectInfo">The connection information for the device.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>The current firmware status of the device.</returns>
    Task<Domain.FirmwareManagement.FirmwareStatus>GetFirmwareStatusAsync(ConnectInfo connectInfo, CancellationToken ct);
}
