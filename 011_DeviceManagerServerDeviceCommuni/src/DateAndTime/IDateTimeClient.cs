using DeviceManagerServer.Domain.DateAndTime;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime;

/// <summary>
/// HTTP client for device date/time and NTP management.
/// Communicates with the device's time configuration endpoints (param.cgi and Date-Time SOAP APIs).
/// </summary>
public interface IDateTimeClient
{
    /// <summary>
    /// Sets the device's system time.
    /// <para><b>API:</b> Date-Time SOAP (/onvif/device_service)</para>
    /// <para><b>Method:</b> SetSystemDateTime</para>
    /// </summary>
    /// <remarks>
    /// This operation disables NTP if it is currently enabled, as manual time setting conflicts with NTP synchronization.
    /// </remarks>
    /// <param name="dateTime">The local date and time to set on the device. <c>dateTime.Kind</c> is disregarded; the value is used as-is.</param>
    /// <param name="timeZoneInfo">The time zone to configure on the device, expressed as a POSIX TZ-format string (e.g. "CET-1CEST,M3.5.0,M10.5.0/3").</param>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    Task UpdateSettingsAsync(DateTime dateTime, TimeZoneInfo timeZoneInfo, ConnectInfo connectInfo, CancellationToken ct);

    /// <summary>
    /// Updates NTP server settings and timezone together in a single operation.
    /// <para><b>API:</b> param.cgi (user parameters) + Date-Time SOAP (/onvif/device_service)</para>
    /// <para><b>Methods:</b> SetNTPServerAddresses (SOAP), SetParam (param.cgi)</para>
    /// <para><b>Parameters:</b> root.Time.POSIXTimeZone, root.Network.NTP.Enabled, root.Network.NTP.Server.X.Address</para>
    /// </summary>
    /// <remarks>
    /// Enables NTP and configures the specified server.
    /// Note that the server address goes into the first NTP slot (X=0).
    /// </remarks>
    /// <param name="ntpServerAddress">The NTP server address to configure on the device.</param>
    /// <param name="timeZoneInfo">The time zone to configure on the device, expressed as a POSIX TZ-format string (e.g. "CET-1CEST,M3.5.0,M10.5.0/3").</param>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    Task UpdateSettingsAsync(NtpServerAddress ntpServerAddress, TimeZoneInfo timeZoneInfo, ConnectInfo connectInfo, CancellationToken ct);

    /// <summary>
    /// Gets combined device date/time settings including current UTC time, timezone, and NTP configuration.
    /// <para><b>APIs:</b></para>
    /// <list type="bullet">
    /// <item>param.cgi: /axis-cgi/param.cgi?action=list&amp;group=root.Time.POSIXTimeZone,root.Network.NTP</item>
    /// <item>Date-Time SOAP: /onvif/device_service</item>
    /// <item>Methods: GetSystemDateAndTime (SOAP), listParams (HTTP endpoint)</item>
    /// </list>
    /// This method performs two operations:
    /// <list type="number">
    /// <item>Fetches NTP and timezone configuration from param.cgi</item>
    /// <item>Fetches current UTC date-time from the device's Date-Time SOAP service</item>
    /// </list>
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>Combined device date/time settings.</returns>
    Task<DeviceDateTimeSettings> GetDeviceDateTimeAsync(ConnectInfo connectInfo, CancellationToken ct);
}
