/*
 * Registers minimal-API endpoints under jobs/devices/acap that turn per-device ACAP list, install
 * and uninstall requests into queued background jobs. Each POST handler builds one
 * JobSpecification per device id, each wrapping a call on IAcapService. It passes the list to
 * IJobService.QueueJob and answers 201 Created with the job id and a link to the matching named
 * GET route. The GET and DELETE routes of all three groups reuse JobController to read or cancel a
 * job by id. Install first saves the upload to a temporary directory and hands QueueJob a post-job
 * step that removes it.
 */
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.Acap;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Service.Acap;
using DeviceManagerServer.Service.Job;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;

namespace DeviceManagerServer.Controllers;

#pragma warning disable S6964

public static class AcapController
{
    /// <summary>
    /// Compared case-insensitively against Path.GetExtension, which returns only the last
    /// extension, so "App.EAP" and "app.tar.gz" both pass.
    /// </summary>
    private static readonly string[] ValidApplicationFileTypes = { ".eap", ".gz" };

    public static RouteGroupBuilder RegisterAcapApi(this RouteGroupBuilder routeBuilder)
    {
        // The install and uninstall groups are nested under this one, so their routes become
        // jobs/devices/acap/install and jobs/devices/acap/uninstall.
        var acapEndpoints = routeBuilder.MapGroup(prefix: "jobs/devices/acap")
            .WithTags("ACAP");

        //GET /jobs/devices/acap/{jobId}
        acapEndpoints.MapGet(
            pattern: "{id:Guid}",
            handler: JobController.GetJob<IEnumerable<Domain.Acap.Acap>>)
            .WithName("GetAcapListJob");

        //POST /jobs/devices/acap
        acapEndpoints.MapPost(
            pattern: "",
            handler: (
                ICollection<int> deviceIds,
                IJobService jobService,
                IAcapService acapService,
                LinkGenerator linkGenerator) =>
        {
            // This handler has no emptiness check, so an empty body reaches QueueJob with an empty
            // specification list.
            List<DeviceId> devicesIdRequest = deviceIds.Select(id => new DeviceId(id)).ToList();

            List<JobSpecification> jobSpecifications = new List<JobSpecification>();

            foreach (var parsedDeviceId in devicesIdRequest)
            {
                // The foreach variable is fresh on each iteration, so each deferred lambda targets
                // its own device; the id's string form labels the specification.
                JobSpecification jobSpecification = new JobSpecification(
                    (progress, ct) => acapService.ListInstalledAcapAsync(parsedDeviceId, progress, ct), parsedDeviceId.ToString());
                jobSpecifications.Add(jobSpecification);
            }

            Guid jobId = jobService.QueueJob(jobSpecifications);

            // The route name must match the WithName given to the GET mapping. If the lookup
            // fails, url is null and the Location header falls back to an empty string.
            string? url = linkGenerator.GetPathByRouteValues(
                               "GetAcapListJob",
                               new { id = jobId });

            return Results.Created(url ?? string.Empty, jobId);
        });

        // DELETE /jobs/devices/acap/{jobId}
        acapEndpoints.MapDelete(
            pattern: "{id:Guid}",
            handler: JobController.CancelJobAsync);

        var installEndpoints = acapEndpoints.MapGroup(prefix: "install");

        //GET /jobs/devices/acap/install/{jobId}
        installEndpoints.MapGet("{id:Guid}", JobController.GetJob<bool>)
                        .WithName("GetAcapInstallJob");

        //POST /jobs/devices/acap/install
        installEndpoints.MapPost("", async (
            [FromForm] InstallAcapRequest acapRequest,
            HttpContext context,
            IAcapService acapService,
            IJobService jobService,
            ICompressedArchiveService archiveService,
            LinkGenerator linkGenerator,
            ILoggerFactory loggerFactory) =>
        {
            var logger = loggerFactory.CreateLogger("AcapInstallation");
            var host = context.Request.Host.ToString();
            // The name is HTML-encoded before it is logged, and the extension check below runs on
            // this encoded form.
            var filename = System.Web.HttpUtility.HtmlEncode(acapRequest.AcapData.FileName);
            logger.LogFileUploadAttempt(host, filename);

            var extension = Path.GetExtension(filename);
            // The rejection returns before anything is written to disk, so there is no temporary
            // file to clean up on this path.
            if (!ValidApplicationFileTypes.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                return TypedResults.ValidationProblem(
                    new Dictionary<string, string[]>
                    {
                        ["InvalidFileType"] = new[] { $"Only the following file types are allowed: {string.Join(", ", ValidApplicationFileTypes)}" },
                    });
            }

            // One saved file is shared by every device's install job, so it cannot be deleted here
            // while those jobs still need it.
            FileInfo tempFilePath = await archiveService.SaveFileToTemporaryDirectoryAsync(acapRequest.AcapData);

            List<JobSpecification> jobSpecifications = new List<JobSpecification>();
            foreach (var deviceId in acapRequest.DeviceIds)
            {
                DeviceId parsedDeviceId = new(deviceId);
                JobSpecification jobSpecification = new JobSpecification(
                        (progress, ct) => acapService.InstallAcapAsync(parsedDeviceId, tempFilePath, progress, ct), parsedDeviceId.ToString());
                jobSpecifications.Add(jobSpecification);
            }

            // Removes the whole parent directory of the saved file, not just the file. It is
            // handed to QueueJob with the specifications instead of running now.
            PostJobSpecification postJobSpecification = PostJobSpecification.Create(() =>
            {
                archiveService.RemoveDirectory(tempFilePath.Directory);
            });

            Guid jobId = jobService.QueueJob(jobSpecifications, postJobSpecification);

            string? url = linkGenerator.GetPathByRouteValues(
                "GetAcapInstallJob",
                new { id = jobId });

            // The endpoint is marked DisableAntiforgery, so this form post is accepted without an
            // antiforgery token.
            return Results.Created(url ?? string.Empty, jobId);
        }).DisableAntiforgery();

        // DELETE /jobs/devices/acap/install/{jobId}
        installEndpoints.MapDelete("{id:Guid}", JobController.CancelJobAsync);

        var uninstallEndpoints = acapEndpoints.MapGroup(prefix: "uninstall");

        //GET /jobs/devices/acap/uninstall/{jobId}
        uninstallEndpoints.MapGet("{id:Guid}", JobController.GetJob<bool>)
                        .WithName("GetAcapUninstallJob");

        //POST /jobs/devices/acap/uninstall
        uninstallEndpoints.MapPost("", (UninstallAcapRequest request, IAcapService acapService, IJobService jobService, LinkGenerator linkGenerator) =>
        {
            // Device ids are checked first, so a request that lacks both device ids and a name
            // reports only the device id error. Neither failure queues a job.
            if (request.DeviceIds == null || !request.DeviceIds.Any())
            {
                return TypedResults.ValidationProblem(
                        new Dictionary<string, string[]>
                        {
                            ["DeviceIdRequiredError"] = new[] { "At least one device id is required." },
                        });
            }

            if (string.IsNullOrWhiteSpace(request.AcapName))
            {
                return TypedResults.ValidationProblem(
                        new Dictionary<string, string[]>
                        {
                            ["AcapNameRequiredError"] = new[] { "ACAP name is required." },
                        });
            }

            List<JobSpecification> jobSpecifications = new List<JobSpecification>();
            foreach (var deviceId in request.DeviceIds)
            {
                DeviceId parsedDeviceId = new(deviceId);
                // request.AcapName is read inside the lambda, so its value is taken from the
                // captured request when the job runs.
                JobSpecification jobSpecification = new JobSpecification(
                        (progress, ct) => acapService.UninstallAcapAsync(parsedDeviceId, request.AcapName, progress, ct), parsedDeviceId.ToString());
                jobSpecifications.Add(jobSpecification);
            }

            Guid jobId = jobService.QueueJob(jobSpecifications);

            string? url = linkGenerator.GetPathByRouteValues(
                               "GetAcapUninstallJob",
                               new { id = jobId });

            return Results.Created(url ?? string.Empty, jobId);
        });

        // DELETE /jobs/devices/acap/uninstall/{jobId}
        uninstallEndpoints.MapDelete("{id:Guid}", JobController.CancelJobAsync);

        // Returns the caller's builder rather than the acap group, so further chaining continues
        // at the caller's level.
        return routeBuilder;
    }
}

#pragma warning restore S6964
