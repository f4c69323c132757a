/*
 * Registers minimal-API endpoints under "jobs/discovery/devices" to start, poll and cancel a
 * device discovery job. The POST handler turns the request body into SearchFilters, queues a
 * one-step job that runs the discovery service with those filters, and answers 201 with the job id
 * and a path built from the named GET route. The GET and DELETE endpoints pass the job id to the
 * JobController handlers.
 */
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.DeviceDiscover;
using DeviceManagerServer.Service.Devices.Discovery;
using DeviceManagerServer.Service.Job;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;

namespace DeviceManagerServer.Controllers;

public static class DeviceDiscoveryController
{
    public static RouteGroupBuilder RegisterDeviceDiscoveryApi (this RouteGroupBuilder routeGroup)
    {
        
        var jobGroup = routeGroup.MapGroup("jobs/discovery/devices").WithTags ("Device Discovery");
        
        // The POST handler builds its Location path from this route name, so the two must stay in
        // step.
        jobGroup.MapGet ("{id:Guid}", JobController.GetJob<List<DiscoveredDevice>>).WithName("GetDeviceDiscoveryJob");
        
        jobGroup.MapPost("", (
                DeviceDiscoverRequest searchFilters,
                IJobService jobRunner, 
                IDeviceDiscoverService discoverServiceService,
                LinkGenerator linkGenerator) =>
            {
                SearchFilters filters;
                
                // An ArgumentException from the SearchFilters constructor becomes a 400 carrying
                // the exception message; no other exception type is caught here.
                try
                {
                    // Because of the null-conditional access, a missing body passes null for every
                    // filter field.
                    filters = new SearchFilters(
                        searchFilters?.IpAddressLower,
                        searchFilters?.IpAddressUpper, 
                        searchFilters?.MacAddress,
                        searchFilters?.ModelName
                    );
                }
                catch(ArgumentException exception)
                {
                    return Results.BadRequest(exception.Message);
                }
                
                // The lambda captures the filters, and discovery starts only when the job runner
                // calls it with its progress reporter and cancellation token.
                JobSpecification discoveryJob = new JobSpecification(
                    (progress, ct) => discoverServiceService.StartDiscoverAsync(filters, progress, ct), null);
                
                // The one-element collection means the queued job has a single step.
                Guid deviceDiscoverJobId = jobRunner.QueueJob([discoveryJob], null);
                
                return Results.Created(
                    linkGenerator.GetPathByRouteValues(
                        "GetDeviceDiscoveryJob", 
                        new {id = deviceDiscoverJobId}
                    ), 
                    deviceDiscoverJobId
                );
                
            });
        
        jobGroup.MapDelete("{id:Guid}", JobController.CancelJobAsync);

        return routeGroup;
    }
}
