/*
 * Registers endpoints under "jobs/devices/firmware/status" to start, poll and cancel
 * firmware-status jobs. The POST handler takes a list of device ids and queues one job with one
 * step per device, and each step asks the firmware service for that device's status. It answers
 * 201 with the job id and a path built from the named GET route. The GET and DELETE endpoints pass
 * the job id to the JobController handlers.
 */
using System.Globalization;
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.FirmwareManagement;
using DeviceManagerServer.Service.FirmwareManagement;
using DeviceManagerServer.Service.Job;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;

namespace DeviceManagerServer.Controllers;

public static class FirmwareManagementController
{
    public static RouteGroupBuilder RegisterFirmwareManagementApi (this RouteGroupBuilder routeGroup)
    {
        var jobGroup = routeGroup.MapGroup("jobs/devices/firmware").WithTags ("Firmware/Management");
        
        var statusGroup = jobGroup.MapGroup("status");

        // GetFirmwareStatus builds its Location path from this route name.
        statusGroup.MapGet ("{id:Guid}", JobController.GetJob<FirmwareStatus>)
            .WithName("FirmwareManagementJob");

        statusGroup.MapPost("", GetFirmwareStatus);

        statusGroup.MapDelete("{id:Guid}", JobController.CancelJobAsync);

        return routeGroup;
    }

    private static Results<
        Created<Guid>, BadRequest
    > GetFirmwareStatus(DeviceListRequest deviceListRequest, 
        IFirmwareManagementService firmwareManagementService,
        IJobService jobRunner,
        LinkGenerator linkGenerator
    )
    {
        // Each raw id is wrapped in a DeviceId, and the request's order is kept.
        var deviceIds = deviceListRequest.DeviceIds
            .ConvertAll(id => new DeviceId(id));

        // Select is lazy, so the specifications are only built when the sequence is enumerated.
        // Each step is labelled with its device id, formatted with the invariant culture.
        IEnumerable<JobSpecification> firmwareStatusFunctionsToRun = deviceIds.Select(
            deviceId => new JobSpecification(
                (progress, ct) =>
                    firmwareManagementService.GetFirmwareStatusAsync(deviceId, progress, ct),
                deviceId.Value.ToString(CultureInfo.InvariantCulture)
            )
        );

        // All per-device steps share the single job id returned here.
        var firmwareStatusGroupResultJobId = jobRunner.QueueJob(firmwareStatusFunctionsToRun, null);
        
        // If no path can be generated for the route, an empty string is used as the Location.
        return TypedResults.Created(
            linkGenerator.GetPathByRouteValues(
                "FirmwareManagementJob", 
                new {id = firmwareStatusGroupResultJobId}
            ) ?? "", 
            firmwareStatusGroupResultJobId
        );
    }
}
