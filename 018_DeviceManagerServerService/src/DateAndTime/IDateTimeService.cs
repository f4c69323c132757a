/*
 * Declares device date and time jobs that report through IJobProgress.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.DateAndTime;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.DateAndTime;

public interface IDateTimeService
{
    /// <summary>
    /// The two overloads upload either a fixed date and time or an NTP server address, each with a
    /// time zone.
    /// </summary>
    ValueTask UploadSettingsAsync(DeviceId deviceId, DateTime dateTime, TimeZoneInfo timeZoneInfo, 
        IJobProgress progress, CancellationToken ct);
    
    ValueTask UploadSettingsAsync(DeviceId deviceId, NtpServerAddress ntpServerAddress, 
        TimeZoneInfo timeZoneInfo, IJobProgress progress, CancellationToken ct);

    ValueTask GetDeviceDateTimeSettingsAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct);
}
