using System;
using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;

namespace DeviceCommunication.Service.TimeApi
{
    /// <summary>
    /// Clock and time-zone settings on a device.
    /// </summary>
    public interface ITimeApiService
    {
        /// <summary>
        /// Method to `GetDateTimeInfo` and returns `datetime` and `timezone`
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="ct">Called to cancel task</param>
        Task<GetDateTimeInfoResponse> GetDateTimeInfoAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct);

        /// <summary>
        /// Set system time only in Replacing Daylight saving time mode. Note, this will set the timezone to `Etc/UTC`
        /// </summary>
        Task<SetDateTimeResponse> SetDateTimeAsync(DeviceConnectInfo deviceConnectInfo, DateTime dateTime, CancellationToken ct);

        /// <summary>
        /// Method to request the device to `SetPosixTimeZone`. If `enableDaylightSavingTime` then `Replace Daylight saving time` will be enabled
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="posixTimeZone">Posix time zone to be set. `Etc/UTC` will be used by default</param>
        /// <param name="enableDaylightSavingTime">Enable "Replace Daylight saving time", requires valid `posixTimeZone`</param>
        /// <param name="ct">Called to cancel task</param>
        Task<SetPosixTimeZoneResponse> SetPosixTimeZoneAsync(DeviceConnectInfo deviceConnectInfo, string posixTimeZone, bool enableDaylightSavingTime, CancellationToken ct);
    }
}
