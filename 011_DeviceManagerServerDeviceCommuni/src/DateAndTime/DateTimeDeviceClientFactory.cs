/*
 * Chooses which date-time client to use for a device. The JSON time API client is chosen only when
 * API discovery lists "time-service" and the firmware is at least 9.30.0. Otherwise the HTTP API
 * version is checked and a date CGI client is built with a restart client matched to the firmware.
 * Discovery is queried even when the firmware version is null, and a null version always leads to
 * the CGI client.
 */
using System.Net;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.DeviceCommunication.Service.Restart;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime;

public class DateTimeDeviceClientFactory : IDateTimeDeviceClientFactory
{
    public DateTimeDeviceClientFactory(
        IApiDiscoveryClient apiDiscoveryRepository,
        IHttpClientFactory httpClientFactory,
        IParamCgiClient paramCgiRepository,
        IRestartClientFactory restartClientFactory)
    {
        this.apiDiscoveryRepository = apiDiscoveryRepository;
        this.httpClientFactory      = httpClientFactory;
        this.paramCgiRepository     = paramCgiRepository;
        this.restartClientFactory   = restartClientFactory;
    }

    public async Task<IDateTimeClient> CreateAsync(
        ConnectInfo connectInfo, FirmwareVersion? firmwareVersion, CancellationToken ct)
    {
        // Runs first, so a discovery failure other than 404 aborts creation before any version
        // check.
        var isTimeCgiApiExisting = await IsTimeCgiApiExisting(connectInfo, ct);
        if (isTimeCgiApiExisting && IsFirmwareVersionOkForTimeCgi(firmwareVersion))
        {
            return new TimeCgiClient(httpClientFactory, paramCgiRepository);
        }

        // Also reached when time-service is listed but the firmware is older, for example 9.20.0.
        await apiDiscoveryRepository.EnsureHttpApiVersionIsSupportedAsync(connectInfo, ct);
        var restartClient = restartClientFactory.Create(firmwareVersion);
        return new DateCgiClient(httpClientFactory, paramCgiRepository, restartClient);
    }

    private async Task<bool> IsTimeCgiApiExisting(ConnectInfo connectInfo, CancellationToken ct)
    {
        try
        {
            var deviceApiEndpointInfos = await apiDiscoveryRepository.GetApiEndpointVersionsAsync(connectInfo, ct);
            // A null discovery result counts as no time service. Matching on the Id is exact.
            return deviceApiEndpointInfos?.Select(x => x.Id).Contains("time-service") == true;
        }
        catch (DeviceCommunicationException e)
        {
            // A 404 from discovery is treated as no time service; any other error propagates
            // unchanged.
            if (e.ErrorCode.Value == HttpStatusCode.NotFound) return false;
            throw;
        }
    }

    /// <summary>
    /// Null fails. Otherwise the check uses FirmwareVersion's own comparison, so 9.30.0 itself
    /// qualifies.
    /// </summary>
    private static bool IsFirmwareVersionOkForTimeCgi(FirmwareVersion? firmwareVersion) =>
        firmwareVersion != null && firmwareVersion >= new FirmwareVersion("9.30.0");

    private readonly IApiDiscoveryClient      apiDiscoveryRepository;
    private readonly IHttpClientFactory       httpClientFactory;
    private readonly IParamCgiClient          paramCgiRepository;
    private readonly IRestartClientFactory    restartClientFactory;
}
