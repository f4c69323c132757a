/*
 * Looks up a device and its connection details in the repository, asks the device client for its
 * firmware status, and reports either the status or an error through the job progress instead of
 * returning or throwing. Only DeviceCommunicationException becomes a progress error; any other
 * exception from the client reaches the caller.
 */
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.FirmwareManagement;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.FirmwareManagement;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.FirmwareManagement;

public class FirmwareManagementService(
    IFirmwareManagementClient client,
    IDeviceRepository deviceRepository)
    : IFirmwareManagementService
{
    public async ValueTask GetFirmwareStatusAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct)
    {
        Models.Entities.Device? device = await deviceRepository.FindAsync(deviceId.Value);
        ConnectInfo? connectInfo = await deviceRepository.GetConnectInfoAsync(new DeviceId(deviceId.Value));
        // Both lookups must succeed, so a device row without connection info is reported the same
        // way as an unknown device.
        if (device is null || connectInfo is null)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceNotAddedToInventoryError());
            return;
        }

        try
        {
            FirmwareStatus firmwareStatus = await client.GetFirmwareStatusAsync(connectInfo, ct);
            progress.WriteResult(firmwareStatus);
        }
        catch (DeviceCommunicationException e)
        {
            // Passes on the status code carried by the exception; ErrorCode always holds one.
            progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, e.Message,
                e.ErrorCode.Value));
        }
    }
}
