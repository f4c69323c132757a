/*
 * Drives the newer JSON time API with POST requests to time.cgi, plus the generic parameter client
 * for DST and NTP settings; no restart is issued. Both updates first send the POSIX zone and DST
 * flag through setPosixTimeZone, then write parameters; the manual-time update finally sends the
 * date in UTC. Reads take the local time and DST flag from getDateTimeInfo and the NTP server from
 * the root.Time parameter group. HTTP failures become DeviceCommunicationException carrying an
 * HTTP-status error code.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.DateAndTime.Dto;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.Domain.DateAndTime;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime;

public class TimeCgiClient : IDateTimeClient
{
    public TimeCgiClient(IHttpClientFactory httpClientFactory, IParamCgiClient paramCgiRepository)
    {
        this.httpClientFactory  = httpClientFactory;
        this.paramCgiRepository = paramCgiRepository;
    }

    public async Task UpdateSettingsAsync(
        DateTime dateTime, TimeZoneInfo timeZoneInfo, ConnectInfo connectInfo, CancellationToken ct)
    {
        // Normalises to UTC. Local uses the server's zone, and Unspecified is read as wall time in
        // the target zone: 09:00 in a fixed UTC+9 zone becomes 00:00 UTC. An Unspecified time
        // skipped by a DST jump makes ConvertTimeToUtc throw ArgumentException.
        var dateTimeUtc = dateTime.Kind switch
        {
            DateTimeKind.Utc => dateTime,
            DateTimeKind.Local => TimeZoneInfo.ConvertTimeToUtc(dateTime),
            _ => TimeZoneInfo.ConvertTimeToUtc(dateTime, timeZoneInfo),
        };

        var posixTimezone = new PosixTimezone(timeZoneInfo);
        await UploadTimeZoneAsync(posixTimezone, timeZoneInfo.SupportsDaylightSavingTime, connectInfo, ct);

        // No zone parameters are added here, unlike the date CGI client, because setPosixTimeZone
        // has already carried the zone.
        var deviceParameters = timeZoneInfo.SupportsDaylightSavingTime
            ? CgiConstants.ParametersToEnableDaylightSaving
            : CgiConstants.ParametersToDisableDaylightSaving;
        deviceParameters = deviceParameters.Concat(CgiConstants.ParametersToDisableNtpServer);

        await paramCgiRepository.SetParametersAsync(connectInfo, deviceParameters, ct);

        // The date is sent last, after the zone and the parameter changes have been accepted.
        await UploadDateTimeAsync(dateTimeUtc, connectInfo, ct);
    }

    /// <summary>
    /// Same zone upload and parameter write as the manual-time overload, with NTP server parameters
    /// in place of the NTP-disable set and no date upload.
    /// </summary>
    public async Task UpdateSettingsAsync(
        NtpServerAddress ntpServerAddress, TimeZoneInfo timeZoneInfo, ConnectInfo connectInfo, CancellationToken ct)
    {
        var posixTimezone = new PosixTimezone(timeZoneInfo);
        await UploadTimeZoneAsync(posixTimezone, timeZoneInfo.SupportsDaylightSavingTime, connectInfo, ct);

        var deviceParameters = timeZoneInfo.SupportsDaylightSavingTime
            ? CgiConstants.ParametersToEnableDaylightSaving
            : CgiConstants.ParametersToDisableDaylightSaving;
        deviceParameters = deviceParameters.Concat(CgiConverters.ToDeviceParameters(ntpServerAddress));

        await paramCgiRepository.SetParametersAsync(connectInfo, deviceParameters, ct);
    }

    /// <summary>
    /// Only HttpRequestException and HttpClient timeouts are translated here. A
    /// DeviceCommunicationException from the helper passes through, and cancellation through ct
    /// propagates as is.
    /// </summary>
    public async Task<DeviceDateTimeSettings> GetDeviceDateTimeAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        try
        {
            var getDateTimeSettingsResponse = await GetDeviceDateTimeUsingTimeAsync(connectInfo, ct);
            var dateTime = getDateTimeSettingsResponse.Data.LocalDateTime;
            var dstEnabled = getDateTimeSettingsResponse.Data?.DstEnabled ?? false;

            var parameterGroupLabel = new DeviceParameterGroupLabel("root.Time");
            var ntpServerAddress =
                GetNtpServerAddress(await paramCgiRepository.GetParametersAsync(connectInfo, parameterGroupLabel, ct));

            return new DeviceDateTimeSettings(dateTime, dstEnabled, ntpServerAddress);
        }
        catch (HttpRequestException)
        {
            throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
        }
        catch (TaskCanceledException e) when (e.InnerException is TimeoutException)
        {
            throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.RequestTimeout));
        }
    }

    // https://developer.axis.com/vapix/network-video/date-and-time#common-use-cases
    // Get Date and Time Info (2024-10-14)
    private async Task<GetDateTimeSettingsResponseDto> GetDeviceDateTimeUsingTimeAsync(
        ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        // Reads and writes go to the same endpoint; the method name in the JSON body selects the
        // operation.
        var uri = new Uri(connectInfo.Uri, UriPath);
        var requestContent = JsonContent.Create(new { apiVersion = "1.0", method = "getDateTimeInfo" });

        var response = await httpClient.PostAsync(uri, requestContent, ct);
        // Any non-success status becomes BadRequest here, while the upload methods keep the
        // device's own status.
        if (!response.IsSuccessStatusCode)
        {
            throw new DeviceCommunicationException(new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
        }

        var responseString = await response.Content.ReadAsStringAsync(ct);

        // NotSupportedException and JsonException, including a missing required data member, both
        // become InternalServerError.
        try
        {
            var result = System.Text.Json.JsonSerializer.Deserialize<GetDateTimeSettingsResponseDto>(responseString);

            // A reply that carries an error object counts as a failure even when the HTTP status
            // was success.
            if (result is null || result.Error != null)
            {
                throw new DeviceCommunicationException(
                    new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
            }

            return result;
        }
        catch (NotSupportedException)
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
        }
        catch (System.Text.Json.JsonException)
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
        }
    }

    private static NtpServerAddress GetNtpServerAddress(IEnumerable<DeviceParameter> deviceParameters)
    {
        // ToDictionary throws ArgumentException if the same key appears twice.
        var parameters = deviceParameters.ToDictionary(p => p.Key, p => p.Value);

        return new NtpServerAddress(
            parameters.TryGetValue(ParamLabel.RootSyncSource, out var syncSource) &&
            parameters.TryGetValue(ParamLabel.RootNtpServer, out var ntpServerAddress) &&
            (syncSource != "None" || ntpServerAddress != "0.0.0.0")
                ? ntpServerAddress
                : string.Empty);
    }

    // Update date/time on the device
    // https://developer.axis.com/vapix/network-video/date-and-time#common-use-cases
    // setDateTime (v1.2) (2024-10-14)
    private async Task UploadDateTimeAsync(DateTime dateTimeUtc, ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var uri = new Uri(connectInfo.Uri, UriPath);
        // Invariant culture fixes the digits and separators. T and Z are literal text, so the
        // input must already be UTC, and fractional seconds are dropped.
        var isoDateTime = dateTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        var requestContent = JsonContent.Create(new SetTimeRequestDto
        {
            ApiVersion = "1.0",
            Method = "setDateTime",
            Params = new SetDateTimeRequestParamDto { DateTime = isoDateTime },
        });

        var response = await httpClient.PostAsync(uri, requestContent, ct);
        // As in the date CGI client, a status that the error code rejects falls back to
        // BadRequest.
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

    // Set DST and timezone on the device
    // https://developer.axis.com/vapix/network-video/date-and-time#common-use-cases
    // setPosixTimeZone (v1.0) (2024-10-14)
    private async Task UploadTimeZoneAsync(
        PosixTimezone posixTimezone, bool enableDaylightSavingTime, ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var uri = new Uri(connectInfo.Uri, UriPath);
        // Both update methods pass the zone's SupportsDaylightSavingTime value as the DST flag.
        var requestContent = JsonContent.Create(new SetTimeZoneRequestDto
        {
            ApiVersion = "1.0",
            Method = "setPosixTimeZone",
            Params = new SetPosixTimeZoneRequestParamDto
            {
                PosixTimeZone = posixTimezone.Value, EnableDaylightSavingTime = enableDaylightSavingTime,
            },
        });

        var response = await httpClient.PostAsync(uri, requestContent, ct);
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

    private const string UriPath = "/axis-cgi/time.cgi";

    private readonly IHttpClientFactory httpClientFactory;
    private readonly IParamCgiClient    paramCgiRepository;
}
