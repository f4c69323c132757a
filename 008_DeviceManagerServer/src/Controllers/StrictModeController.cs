/*
 * Maps the strict security mode endpoints. A POST queues one refresh job per requested device, and
 * job status and cancellation routes reuse JobController. A separate per-device route reads the
 * stored strict mode status. The POST answers with a link to the named status route, so the two
 * depend on that route name.
 */
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.StrictSecurityMode;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Service.Job;
using DeviceManagerServer.Service.StrictSecurityMode;
using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers;

public static class StrictModeController
{
    public static RouteGroupBuilder RegisterStrictModeApi(this RouteGroupBuilder routeGroup)
    {
        var strictModeJobRoutes = routeGroup.MapGroup("jobs/devices/strict-mode")
            .WithTags("Strict Security Mode");
        strictModeJobRoutes.MapPost("", RefreshStrictSecurityMode);
        // The name is what RefreshStrictSecurityMode uses to build the location of a queued job.
        strictModeJobRoutes.MapGet("{id:Guid}", JobController.GetJob<StrictSecurityModeStatus>).WithName("StrictSecurityModeJob");
        strictModeJobRoutes.MapDelete("{id:Guid}", JobController.CancelJobAsync);

        var ratRoutes = routeGroup.MapGroup("devices")
            .WithTags("Strict Security Mode");

        ratRoutes.MapGet("{deviceId:int}/strict-mode", GetStrictSecurityMode);

        return routeGroup;
    }

    private static Results<Created<Guid>, BadRequest> RefreshStrictSecurityMode(
        DeviceListRequest deviceListRequest,
        IStrictSecurityModeService strictSecurityModeService,
        IJobService jobRunner,
        LinkGenerator linkGenerator)
    {
        var deviceIds = deviceListRequest.DeviceIds.ConvertAll(id => new DeviceId(id));
        // Each device becomes one job specification: a delegate taking the progress reporter and
        // cancellation token, plus the device id as an invariant-culture string identifier. For
        // example, ids 3 and 7 give identifiers "3" and "7" under one job id.
        var jobs = deviceIds
            .Select(deviceId => new JobSpecification(
                (progress, ct) => strictSecurityModeService.RefreshStrictSecurityModeAsync(deviceId, progress, ct),
                deviceId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        var jobId = jobRunner.QueueJob(jobs);
        // Answers 201 with the job id as the body and the status route as the location.
        return TypedResults.Created(linkGenerator.GetPathByRouteValues("StrictSecurityModeJob",
            new { id = jobId }) ?? "", jobId);
    }

    private static async Task<Results<Ok<StrictSecurityModeStatusResponse>, NotFound>>
        GetStrictSecurityMode(int deviceId, IStrictSecurityModeRepository repository)
    {
        // A missing record gives 404.
        var ratSettings = await repository.FindAsync(deviceId);
        return ratSettings is not null
            ? TypedResults.Ok(ratSettings.ToStrictSecurityModeStatusResponse())
            : TypedResults.NotFound();
    }
}
