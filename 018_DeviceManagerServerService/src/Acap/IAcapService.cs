/*
 * Declares the three ACAP job operations on a device; each reports through IJobProgress and can be
 * cancelled.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.Acap;

public interface IAcapService
{
    ValueTask ListInstalledAcapAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct);
    ValueTask InstallAcapAsync(DeviceId deviceId, FileInfo acapFile, IJobProgress progress, CancellationToken ct);
    ValueTask UninstallAcapAsync(DeviceId deviceId, string acapName, IJobProgress progress, CancellationToken ct);
}
