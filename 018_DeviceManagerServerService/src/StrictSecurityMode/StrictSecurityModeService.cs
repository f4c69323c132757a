/*
 * Refreshes a device's strict security mode status and stores it per device.
 * RefreshStrictSecurityModeAsync looks up the device and skips any device call when its firmware
 * parses below 12.11. Otherwise it queries the device with its stored connection info. Each
 * outcome is reported through the job progress object. SetStrictSecurityModeStatusAsync adds or
 * updates the stored row, keeping null as "unknown".
 */
using DeviceManagerServer.DeviceCommunication;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.StrictSecurityMode;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.StrictSecurityMode;

public class StrictSecurityModeService : IStrictSecurityModeService
{
    private readonly DeviceCommunication.Service.StrictSecurityMode.IStrictSecurityModeClient strictSecurityModeClient;
    private readonly IDeviceRepository deviceRepository;
    private readonly IStrictSecurityModeRepository strictSecurityModeRepository;

    // min firmware for strict security mode
    private static readonly FirmwareVersion StrictSecurityModeMinimumFirmware = new FirmwareVersion("12.11");

    public StrictSecurityModeService(DeviceCommunication.Service.StrictSecurityMode.IStrictSecurityModeClient client, IDeviceRepository deviceRepository,
    IStrictSecurityModeRepository strictSecurityModeRepository)
    {
        this.strictSecurityModeClient = client;
        this.deviceRepository = deviceRepository;
        this.strictSecurityModeRepository = strictSecurityModeRepository;
    }

    /// <summary>
    /// Either writes one result or one error to progress; device communication failures become
    /// errors, and other exceptions reach the caller.
    /// </summary>
    public async ValueTask RefreshStrictSecurityModeAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct)
    {
        Models.Entities.Device? deviceModel = await deviceRepository.FindAsync(deviceId.Value);
        if (deviceModel == null)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceNotAddedToInventoryError());
            return;
        }

        if (IsKnownUnsupportedFirmware(deviceModel.FirmwareVersion))
        {
            // Known-unsupported firmware is stored as null but reported to the job as disabled.
            await SetStrictSecurityModeStatusAsync(deviceId, null);
            progress.WriteResult(new StrictSecurityModeStatus(false));
            return;
        }

        // Connection info is fetched separately, so a device can exist while still lacking
        // connection data.
        ConnectInfo? connectInfo = await deviceRepository.GetConnectInfoAsync(deviceId);
        if (connectInfo == default(ConnectInfo))
        {
            progress.WriteError(progress.ErrorDescriber.DeviceNotAddedToInventoryError());
            return;
        }

        try
        {
            var status = await strictSecurityModeClient.GetStrictSecurityModeStatusAsync(connectInfo, ct);
            await SetStrictSecurityModeStatusAsync(deviceId, status);
            // The stored status may be null while the reported result falls back to disabled.
            progress.WriteResult(status ?? new StrictSecurityModeStatus(false));
        }
        catch (DeviceCommunicationException ex)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, ex.Message, ex.ErrorCode.Value));
        }
    }

    private static bool IsKnownUnsupportedFirmware(string deviceFirmware)
    {
        // Firmware strings that don't parse are treated as possibly supported, so the device is
        // still queried.
        if (!FirmwareVersion.TryParse(deviceFirmware, out FirmwareVersion version))
            return false;
        
        return version < StrictSecurityModeMinimumFirmware;
    }

    /// <summary>
    /// Adds a row on first use and afterwards updates it in place; a null status stores IsEnabled
    /// as null.
    /// </summary>
    public async Task SetStrictSecurityModeStatusAsync(DeviceId deviceId, StrictSecurityModeStatus? status)
    {
        var storedStrictSecurityMode = await strictSecurityModeRepository.FindAsync(deviceId.Value);
        // create new stored mode if none exists
        if (storedStrictSecurityMode == null)
        {
            await strictSecurityModeRepository.AddAsync(new DeviceStrictSecurityMode
            {
                DeviceId = deviceId.Value,
                IsEnabled = status?.IsEnabled,
            });
        }
        // else; update existing stored mode
        else
        {
            storedStrictSecurityMode.IsEnabled = status?.IsEnabled;

            await strictSecurityModeRepository.UpdateAsync(storedStrictSecurityMode);
        }
    }
}
