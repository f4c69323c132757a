/*
 * Pairs a job's work delegate, which receives progress and a cancellation token, with its
 * identifier.
 */
namespace DeviceManagerServer.Service.Job;

public record JobSpecification(Func<IJobProgress, CancellationToken, ValueTask> Job, string Identifier);
