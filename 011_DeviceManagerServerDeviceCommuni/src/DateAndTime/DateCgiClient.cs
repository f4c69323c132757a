/*
 * Applies and reads a device's clock, time zone, DST flag and NTP source through the older date
 * CGI plus generic parameter writes, and restarts the device after each update. Each update builds
 * one lazily joined sequence of parameters (DST switch, then NTP settings, then POSIX time zone
 * fields) and sends it in a single SetParametersAsync call. The manual-time path then sends the
 * wall-clock date in a query string before the restart. Reads combine the CGI's date text with the
 * root.Time parameter group.
 */
using System.Net;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.DeviceCommunication.Service.Restart;
using DeviceManagerServer.Domain.DateAndTime;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime;

public class DateCgiClient : IDateTimeClient
{
    public DateCgiClient(
        IHttpClientFactory httpClientFactory,
        IParamCgiClient paramCgiRepository,
        IRestartClient restartClient)
    {
        this.httpClientFactory = httpClientFactory;
        this.paramCgiRepository = paramCgiRepository;
        this.restartClient = restartClient;
    }

    /// <summary>
    /// Writes parameters first, then the date, then restarts. An exception in any step stops the
    /// later ones, so a failed upload leaves the device unrestarted.
    /// </summary>
    public async Task UpdateSettingsAsync(
        DateTime dateTime, TimeZoneInfo timeZoneInfo, ConnectInfo connectInfo, CancellationToken ct)
    {
        // The CGI takes local wall time, so a UTC value is shifted into the target zone: 12:00 UTC
        // with a fixed UTC+9 zone uploads 21:00. Local and Unspecified values are sent unchanged,
        // as if already in that zone.
        var dateTimeForUpload =
            dateTime.Kind == DateTimeKind.Utc
                ? TimeZoneInfo.ConvertTimeFromUtc(dateTime, timeZoneInfo)
                : dateTime;
        var posixTimezone = new PosixTimezone(timeZoneInfo);

        var deviceParameters = timeZoneInfo.SupportsDaylightSavingTime
            ? CgiConstants.ParametersToEnableDaylightSaving
            : CgiConstants.ParametersToDisableDaylightSaving;
        // Manual time is paired with the NTP-disable set; the NTP overload puts server parameters
        // in this slot instead.
        deviceParameters = deviceParameters.Concat(CgiConstants.ParametersToDisableNtpServer);
        deviceParameters = deviceParameters.Concat(CgiConverters.ToDeviceParameters(posixTimezone));

        await paramCgiRepository.SetParametersAsync(connectInfo, deviceParameters, ct);

        await UploadDateTimeAsync(dateTimeForUpload, connectInfo, ct);
        await restartClient.RestartDeviceAsync(connectInfo, ct);
    }

    /// <summary>
    /// Same parameter write as the manual-time overload, with NTP server parameters in place of the
    /// NTP-disable set and no date upload. The restart still follows.
    /// </summary>
    public async Task UpdateSettingsAsync(
        NtpServerAddress ntpServerAddress, TimeZoneInfo timeZoneInfo, ConnectInfo connectInfo, CancellationToken ct)
    {
        var posixTimezone = new PosixTimezone(timeZoneInfo);

        var deviceParameters = timeZoneInfo.SupportsDaylightSavingTime
            ? CgiConstants.ParametersToEnableDaylightSaving
            : CgiConstants.ParametersToDisableDaylightSaving;
        deviceParameters = deviceParameters.Concat(CgiConverters.ToDeviceParameters(ntpServerAddress));
        deviceParameters = deviceParameters.Concat(CgiConverters.ToDeviceParameters(posixTimezone));

        await paramCgiRepository.SetParametersAsync(connectInfo, deviceParameters, ct);
        await restartClient.RestartDeviceAsync(connectInfo, ct);
    }

    /// <summary>
    /// Makes two sequential reads: the date text from the CGI, then the root.Time parameter group.
    /// </summary>
    public async Task<DeviceDateTimeSettings> GetDeviceDateTimeAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        var dateTime = await FetchDateTimeAsync(connectInfo, ct);

        var parameterGroupLabel = new DeviceParameterGroupLabel(RootPropertiesApiHttpVersion);
        // Materialised once so both converters below scan the same list without enumerating the
        // source again.
        IReadOnlyList<DeviceParameter> deviceParameters =
            (await paramCgiRepository.GetParametersAsync(connectInfo, parameterGroupLabel, ct)).ToList().AsReadOnly();

        // The Try results are ignored, so whatever each converter leaves in its out value on
        // failure is what gets returned.
        CgiConverters.TryConvertToDstEnabled(deviceParameters, out var dstEnabled);
        CgiConverters.TryConvertToNtpServerAddress(deviceParameters, out var ntpServerAddress);

        return new DeviceDateTimeSettings(dateTime, dstEnabled, ntpServerAddress);
    }

    // Update the time and timezone on the device
    // https://developer.axis.com/vapix/network-video/date-and-time#common-use-cases
    // Set Date and Time dynamically (2024-10-23)
    private async Task UploadDateTimeAsync(DateTime dateTime, ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        // Each field is zero-padded to a fixed width: year 987 becomes 0987 and month 3 becomes
        // 03. The values are plain digits, so no URL escaping is applied.
        var requestContent = new Dictionary<string, string>
        {
            { "action", "set" },
            { "year", $"{dateTime.Year:D4}" },
            { "month", $"{dateTime.Month:D2}" },
            { "day", $"{dateTime.Day:D2}" },
            { "hour", $"{dateTime.Hour:D2}" },
            { "minute", $"{dateTime.Minute:D2}" },
            { "second", $"{dateTime.Second:D2}" },
        };

        var query = requestContent.Select(x => x.Key + "=" + x.Value);
        var strQuery = string.Join("&", query);

        var uri = new Uri(connectInfo.Uri, $"{UriPath}?{strQuery}");
        var response = await httpClient.GetAsync(uri, ct);
        // A status that DeviceCommunicationErrorCode rejects with ArgumentOutOfRangeException is
        // reported as BadRequest instead.
        if (!response.IsSuccessStatusCode)
        {
            DeviceCommunicationErrorCode errorCode;
            try
            {
                errorCode = new DeviceCommunicationErrorCode(response.StatusCode);
            }
            catch (ArgumentOutOfRangeException)
            {
                errorCode = new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest);
            }

            throw new DeviceCommunicationException(errorCode);
        }
    }

    // Query the time on the device
    // https://developer.axis.com/vapix/network-video/date-and-time#common-use-cases
    // Get Date and Time (2024-10-23)
    private async Task<DateTime> FetchDateTimeAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var strQuery = "action=get";

        var uri = new Uri(connectInfo.Uri, $"{UriPath}?{strQuery}");
        string responseString;
        // GetStringAsync throws HttpRequestException on a non-success status or a transport
        // failure. Both are reported as BadRequest, the same as an unparsable body below.
        try
        {
            responseString = await httpClient.GetStringAsync(uri, ct);
        }
        catch (HttpRequestException)
        {
            throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
        }

        // TryParse follows the server's current culture, so which response formats are accepted
        // depends on that setting.
        if (!DateTime.TryParse(responseString, out var dateTime))
        {
            throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
        }

        return dateTime;
    }

    private const  string UriPath                     = "/axis-cgi/admin/date.cgi";
    /// <summary>
    /// Label of the parameter group read by GetDeviceDateTimeAsync.
    /// </summary>
    private const  string RootPropertiesApiHttpVersion = "root.Time";

    private readonly IHttpClientFactory httpClientFactory;
    private readonly IParamCgiClient    paramCgiRepository;
    /// <summary>
    /// The restart client is supplied by the factory, which picks it by firmware version.
    /// </summary>
    private readonly IRestartClient     restartClient;
}
