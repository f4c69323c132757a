/*
 * Declares refreshing a device's strict security mode as a progress-reporting job, and setting its
 * stored status directly.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.StrictSecurityMode;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.StrictSecurityMode;

public interface IStrictSecurityModeService
{
    ValueTask RefreshStrictSecurityModeAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct);
    Task SetStrictSecurityModeStatusAsync(DeviceId deviceId, StrictSecurityModeStatus status);
}
