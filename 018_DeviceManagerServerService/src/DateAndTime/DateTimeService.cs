using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.DateAndTime;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.DateAndTime;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Service.Job;
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.Service.DateAndTime;

/// <summary>
/// Reads and uploads a device's date, time, time zone and time-server settings. Results and
/// failures are reported through the job progress rather than thrown.
/// </summary>
public class DateTimeService : IDateTimeService
{
    private readonly IDateTimeDeviceClientFactory dateTimeDeviceClientFactory;
    private readonly IDeviceRepository deviceRepository;

    public DateTimeService(IDateTimeDeviceClientFactory dateTimeDeviceClientFactory, IDeviceRepository deviceRepository)
    {
        this.dateTimeDeviceClientFactory = dateTimeDeviceClientFactory;
        this.deviceRepository = deviceRepository;
    }

    /// <summary>
    /// Sets a manual date and time. A device missing from the repository, or without connection
    /// info, reports one inventory error and never reaches the device.
    /// </summary>
    public async ValueTask UploadSettingsAsync(DeviceId deviceId, DateTime dateTime, TimeZoneInfo timeZoneInfo, IJobProgress progress, CancellationToken ct)
    {
        var deviceEntity = await deviceRepository.FindAsync(deviceId.Value);
        var connectInfo = await deviceRepository.GetConnectInfoAsync(deviceId);

        if (deviceEntity is null || connectInfo is null)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceNotAddedToInventoryError());
            return;
        }

        // Getting the client means checking the device firmware. If the firmware is not supported,
        // the factory will return the Legacy client as a fallback.
        FirmwareVersion? firmwareVersion;
        try
        {
            // A null stored firmware becomes an empty string here, and the resulting
            // ArgumentException is what yields a null version for the factory.
            firmwareVersion = new FirmwareVersion(deviceEntity.FirmwareVersion ?? "");
        }
        catch (ArgumentException)
        {
            firmwareVersion = null;
        }

        try
        {
            // The client is created inside the try, so a communication error from the factory's
            // checks is written to the progress like one from the update.
            var client = await dateTimeDeviceClientFactory.CreateAsync(connectInfo, firmwareVersion, ct);
            await client.UpdateSettingsAsync(dateTime, timeZoneInfo, connectInfo, ct);
        }
        catch (DeviceCommunicationException e)
        {
            // Only DeviceCommunicationException is turned into a progress error, and
            // ErrorCode.Value assumes the exception carries a code.
            progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, e.Message, e.ErrorCode.Value));
            return;
        }

        // WriteResult(true) is written only after the update call returns without an exception.
        progress.WriteResult(true);
    }

    /// <summary>
    /// Sets a time-server address instead of a fixed date and time, with the same inventory and
    /// error handling as the other overload.
    /// </summary>
    public async ValueTask UploadSettingsAsync(DeviceId deviceId, NtpServerAddress ntpServerAddress, TimeZoneInfo timeZoneInfo, IJobProgress progress, CancellationToken ct)
    {
        var deviceEntity = await deviceRepository.FindAsync(deviceId.Value);
        var connectInfo = await deviceRepository.GetConnectInfoAsync(deviceId);

        if (deviceEntity is null || connectInfo is null)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceNotAddedToInventoryError());
            return;
        }

        // Getting the client means checking the device firmware. If the firmware is not supported,
        // the factory will return the Legacy client as a fallback.
        FirmwareVersion? firmwareVersion;
        try
        {
            // A null stored firmware is mapped to null up front, and an unparsable value is mapped
            // to null through the catch below.
            firmwareVersion = deviceEntity.FirmwareVersion is not null ? new FirmwareVersion(deviceEntity.FirmwareVersion) : null;
        }
        catch (ArgumentException)
        {
            firmwareVersion = null;
        }

        try
        {
            var client = await dateTimeDeviceClientFactory.CreateAsync(connectInfo, firmwareVersion, ct);
            await client.UpdateSettingsAsync(ntpServerAddress, timeZoneInfo, connectInfo, ct);
        }
        catch (DeviceCommunicationException e)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, e.Message, e.ErrorCode.Value));
            return;
        }

        progress.WriteResult(true);
    }

    /// <summary>
    /// Writes the device's current date and time settings as the job result, or a single error.
    /// </summary>
    public async ValueTask GetDeviceDateTimeSettingsAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct)
    {
        var deviceEntity = await deviceRepository.FindAsync(deviceId.Value);
        var connectInfo = await deviceRepository.GetConnectInfoAsync(deviceId);

        if (deviceEntity is null || connectInfo is null)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceNotAddedToInventoryError());
            return;
        }

        // Getting the client means checking the device firmware. If the firmware is not supported,
        // the factory will return the Legacy client as a fallback.
        FirmwareVersion? firmwareVersion;
        try
        {
            // The stored firmware string is passed as is, so how a null value is handled depends
            // on the FirmwareVersion constructor. Only ArgumentException falls back to a null
            // version.
            firmwareVersion = new FirmwareVersion(deviceEntity.FirmwareVersion);
        }
        catch (ArgumentException)
        {
            firmwareVersion = null;
        }

        try
        {
            var client = await dateTimeDeviceClientFactory.CreateAsync(connectInfo, firmwareVersion, ct);
            var deviceDateTimeSettings = await client.GetDeviceDateTimeAsync(connectInfo, ct);
            // The result is written inside the try, so a communication failure produces an error
            // and never a partial result.
            progress.WriteResult(deviceDateTimeSettings);
        }
        catch (DeviceCommunicationException e)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, e.Message, e.ErrorCode.Value));
        }
    }
}
