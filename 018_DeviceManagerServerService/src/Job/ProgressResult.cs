/*
 * Snapshot of one container's progress, which JobService turns into a JobResult.
 */
namespace DeviceManagerServer.Service.Job;

public record ProgressResult<T>(
    bool Completed,
    int ProgressPercentage,
    DateTime StartedAt,
    DateTime? CompletedAt,
    T Result);
