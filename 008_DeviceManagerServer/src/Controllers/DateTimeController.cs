/*
 * Exposes date/time HTTP endpoints: one GET returns the server's local time zone, and the POST
 * routes each turn a device list into a background job. Each POST handler converts the raw ids to
 * DeviceId values and builds one JobSpecification per device whose delegate calls
 * IDateTimeService. It passes that sequence to IJobService.QueueJob and answers 201 Created with
 * the job id plus a path to a named GET route that reads the job back. Upload jobs point at
 * GetDateTimeJob, which reads a bool result, while the settings read points at
 * GetDateTimeSettingsJob, typed with DeviceDateTimeSettings.
 */
using System.Globalization;
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.DateAndTime;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Service.DateAndTime;
using DeviceManagerServer.Service.Job;
using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers;

public static class DateTimeController
{
    /// <summary>
    /// Extension on the caller's route group, so both sub-groups below sit under its prefix; the
    /// same group is returned for chaining.
    /// </summary>
    public static RouteGroupBuilder RegisterDateTimeApi(this RouteGroupBuilder routeGroup)
    {
        var dateTimeGroup = routeGroup.MapGroup("date-time").WithTags("Date/Time");

        dateTimeGroup.MapGet("/time-zone", Results<Ok<string>, NotFound> () =>
        {
            var timeZoneInfo = TimeZoneInfo.Local;
            // The zone is sent in TimeZoneInfo's serialized string form, the same form the POST
            // bodies below parse back with FromSerializedString.
            var serializedTimeZoneInfo = timeZoneInfo.ToSerializedString();
            return TypedResults.Ok(serializedTimeZoneInfo);
        });

        var jobGroup = routeGroup.MapGroup("jobs/devices/date-time").WithTags("Date/Time");

        // These route names are what LinkGenerator resolves for the Location headers of the POST
        // responses further down.
        jobGroup.MapGet("/{id:Guid}", JobController.GetJob<bool>)
            .WithName("GetDateTimeJob");

        jobGroup.MapGet("settings/{id:Guid}", JobController.GetJob<DeviceDateTimeSettings>)
            .WithName("GetDateTimeSettingsJob");

        jobGroup.MapPost("", Results<Created<Guid>, BadRequest> (
                SetDateTimeRequest dto,
                IJobService jobRunner,
                IDateTimeService dateTimeService,
                LinkGenerator linkGenerator) =>
        {
            // A null result from parsing the serialized zone ends the request with 400 before any
            // job is queued.
            var timeZoneInfo = TimeZoneInfo.FromSerializedString(dto.TimeZoneInfo);
            if (timeZoneInfo is null)
            {
                return TypedResults.BadRequest();
            }

            var deviceIds = dto.DeviceIds.ConvertAll(id => new DeviceId(id));

            // Each device gets its own spec, labelled with its id as invariant-culture text, so id
            // 42 is labelled "42" whatever the server culture.
            var specifications = deviceIds.Select(deviceId => new JobSpecification(
                    async (progress, ct) => await dateTimeService.UploadSettingsAsync(
                        deviceId,
                        dto.DateTime,
                        timeZoneInfo,
                        progress,
                        ct),
                    deviceId.Value.ToString(CultureInfo.InvariantCulture))
            );

            var jobId = jobRunner.QueueJob(specifications);

            // If no path can be built for the named route, Location falls back to an empty string
            // rather than failing the request.
            var location = linkGenerator.GetPathByRouteValues("GetDateTimeJob", new { id = jobId }) ?? "";
            return TypedResults.Created(location, jobId);
        });

        jobGroup.MapPost("/current-date-time", Results<Created<Guid>, BadRequest> (
                DeviceListRequest request,
                IJobService jobRunner,
                IDateTimeService dateTimeService,
                LinkGenerator linkGenerator) =>
        {
            var deviceIds = request.DeviceIds.ConvertAll(id => new DeviceId(id));

            // DateTime.UtcNow and TimeZoneInfo.Local are read inside the delegate, so each device
            // gets the server's clock and zone when its job runs, not when the request arrived.
            var specifications = deviceIds.Select(deviceId => new JobSpecification(
                    async (progress, ct) => await dateTimeService.UploadSettingsAsync(
                        deviceId,
                        DateTime.UtcNow,
                        TimeZoneInfo.Local,
                        progress,
                        ct),
                    deviceId.Value.ToString(CultureInfo.InvariantCulture))
            );

            var jobId = jobRunner.QueueJob(specifications);

            var location = linkGenerator.GetPathByRouteValues("GetDateTimeJob", new { id = jobId }) ?? "";
            return TypedResults.Created(location, jobId);
        });

        jobGroup.MapPost("/ntp-date-time", Results<Created<Guid>, BadRequest> (
                SetDateTimeNtpRequest request,
                IJobService jobRunner,
                IDateTimeService dateTimeService,
                LinkGenerator linkGenerator) =>
        {
            // The zone is checked before the NTP address, and both checks return the same bare
            // 400, so the client cannot tell which field failed.
            var timeZoneInfo = TimeZoneInfo.FromSerializedString(request.TimeZoneInfo);
            if (timeZoneInfo is null)
            {
                return TypedResults.BadRequest();
            }

            if (request.NtpServerAddress is null)
            {
                return TypedResults.BadRequest();
            }

            var ntpServerAddress = new NtpServerAddress(request.NtpServerAddress);

            var deviceIds = request.DeviceIds.ConvertAll(id => new DeviceId(id));

            var specifications = deviceIds.Select(deviceId => new JobSpecification(
                    async (progress, ct) => await dateTimeService.UploadSettingsAsync(
                        deviceId,
                        ntpServerAddress,
                        timeZoneInfo,
                        progress,
                        ct),
                    deviceId.Value.ToString(CultureInfo.InvariantCulture))
            );

            var jobId = jobRunner.QueueJob(specifications);

            var location = linkGenerator.GetPathByRouteValues("GetDateTimeJob", new { id = jobId }) ?? "";
            return TypedResults.Created(location, jobId);
        });

        jobGroup.MapPost("/settings", Results<Created<Guid>, BadRequest> (
                DeviceListRequest dto,
                IJobService jobRunner,
                IDateTimeService dateTimeService,
                LinkGenerator linkGenerator) =>
        {
            // Only this route checks the device list first, rejecting a null or empty one with
            // 400.
            if (dto.DeviceIds is null || dto.DeviceIds.Count == 0)
            {
                return TypedResults.BadRequest();
            }

            var deviceIds = dto.DeviceIds.ConvertAll(id => new DeviceId(id));

            var specifications = deviceIds.Select(deviceId => new JobSpecification(
                    async (progress, ct) =>
                        await dateTimeService.GetDeviceDateTimeSettingsAsync(deviceId, progress, ct),
                    deviceId.Value.ToString(CultureInfo.InvariantCulture))
            );

            var jobId = jobRunner.QueueJob(specifications);

            // Points at the settings job route, so the client reads results typed as
            // DeviceDateTimeSettings.
            var location = linkGenerator.GetPathByRouteValues("GetDateTimeSettingsJob", new { id = jobId }) ?? "";
            return TypedResults.Created(location, jobId);
        });

        return routeGroup;
    }
}
