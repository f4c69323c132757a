/*
 * Declares the job queue: QueueJob returns the Guid that later cancel, post-task, result and
 * completion calls use.
 */
using DeviceManagerServer.Domain.Job;

namespace DeviceManagerServer.Service.Job;

public interface IJobService
{
    Guid QueueJob(IEnumerable<JobSpecification> jobSpecs, PostJobSpecification? postJobTask = null);
    Task<JobContainer> DequeueAsync(CancellationToken ct);
    Task CancelJobAsync(Guid jobId);
    Task ExecutePostJobTaskAsync(Guid jobId);
    ICollection<JobResult<T>> GetJobResult<T>(Guid jobId);
    bool TryMarkJobCompleted(Guid jobId);
}
