/*
 * Exposes job status and cancellation as minimal-API handlers that other controllers map onto
 * their own routes with a concrete result type T. GetJob asks the job service for the per-device
 * results of one job, turns each into a response entry and picks the HTTP status from the mix of
 * states. CancelJobAsync forwards cancellation to the same service. Both treat an
 * ArgumentOutOfRangeException from the service as an unknown job id and answer 404.
 */
using System.Text.Json;
using DeviceManagerServer.Controllers.Response;
using DeviceManagerServer.Domain.Job;
using DeviceManagerServer.Service.Job;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;

namespace DeviceManagerServer.Controllers;

public static class JobController
{
    // Produces a 207 if any job faulted or was canceled
    public static Results<Ok<JobResponse<T>>, Accepted<JobResponse<T>>, BadRequest<string>, NotFound, JsonHttpResult<JobResponse<T>>>
        GetJob<T>(Guid id, IJobService jobRunner)
    {
        try
        {
            var jobResults = jobRunner.GetJobResult<T>(id);
            
            // Status is chosen from these flags. Any faulted or canceled entry gives 207.
            // Otherwise, all completed gives 200, and anything still queued or running gives 202.
            // An empty result list counts as all completed.
            var anyFaulted = jobResults.Any(p => p.State == JobState.Faulted);
            var anyCanceled = jobResults.Any(p => p.State == JobState.Canceled);
            var allCompleted = jobResults.All(p => p.State == JobState.Completed);

            var devices = jobResults.Select(j =>
                {
                    var state = j.State switch
                    {
                        JobState.Completed => nameof(JobState.Completed),
                        JobState.Faulted => nameof(JobState.Faulted),
                        JobState.Canceled => nameof(JobState.Canceled),
                        JobState.Running => nameof(JobState.Running),
                        JobState.Queued => nameof(JobState.Queued),
                        _ => "Unknown job state",
                    };

                    // Only faulted entries carry a problem object; its status falls back to 500
                    // when the entry has no error or no status code.
                    ProblemDetails? error = null;
                    if (j.State == JobState.Faulted)
                    {
                        error = new ProblemDetails()
                        {
                            Title = $"Job {state}",
                            Status = (int?)j.Error?.StatusCode ?? 500,
                            Extensions = new Dictionary<string, object?>()
                            {
                                { j.Error?.Code ?? "", j.Error?.Description }
                            }
                        };
                    }
                    return new JobResultResponse<T>(state, j.Identifier, j.Progress, j.StartedAt, j.CompletedAt, j.Result, error);
                })
                .ToList();

            if (anyFaulted || anyCanceled)
            {
                return TypedResults.Json(new JobResponse<T>(id, devices), JsonSerializerOptions.Default, "application/json", statusCode: StatusCodes.Status207MultiStatus);
            }
            else
            {
                // Accepted is sent without a location header.
                return allCompleted
                    ? TypedResults.Ok(new JobResponse<T>(id, devices))
                    : TypedResults.Accepted((string?)null, new JobResponse<T>(id, devices));
            }
        }
        catch (ArgumentOutOfRangeException)
        {
            return TypedResults.NotFound();
        }
    }

    public static async Task<Results<NoContent, NotFound>> CancelJobAsync(Guid id, IJobService jobService)
    {
        try
        {
            // Cancellation is awaited, so 204 is only sent after the service call returns.
            await jobService.CancelJobAsync(id);
            return TypedResults.NoContent();
        }
        catch (ArgumentOutOfRangeException)
        {
            return TypedResults.NotFound();
        }
    }
}
