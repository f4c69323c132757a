using System;

namespace DeviceManagerServer.Domain.Job;

/// <summary>
/// Represents the result of an asynchronous job request.
/// </summary>
/// <typeparam name="T">
/// The type of the final result produced by the job. When the job has not completed successfully,
/// this value may be <see langword="null"/>.
/// </typeparam>
/// <remarks>
/// This type is used to model the lifecycle of asynchronous operations, including
/// queueing, execution, completion, and failure. It provides a stable response shape
/// that can be consumed consistently by the client regardless of how the underlying
/// job is executed server-side.
/// </remarks>
/// <param name="State">
/// Indicates the current job state.
/// </param>
/// <param name="Identifier">
/// A unique identifier for the job.
/// </param>
/// <param name="Progress">
/// A value between 0 and 100 indicating the percentage of work completed.
/// </param>
/// <param name="StartedAt">
/// Start time in UTC. Null before execution begins.
/// </param>
/// <param name="CompletedAt">
/// Completion time in UTC. Null until the job succeeds, fails, or is cancelled.
/// </param>
/// <param name="Result">
/// Final result returned by the job. Present only when the state indicates success.
/// </param>
/// <param name="Error">
/// Error details if the job failed. Null for all non-error states.
/// </param>
public record JobResult<T>(
    JobState State,
    string Identifier,
    int Progress,
    DateTime? StartedAt,
    DateTime? CompletedAt,
    T Result,
    JobError Error
);
