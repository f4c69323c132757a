/*
 * Declares a job that reads a device's firmware status and reports through IJobProgress.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.FirmwareManagement;

public interface IFirmwareManagementService
{
    ValueTask GetFirmwareStatusAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct);
}
